/*
 * Unknown is -1, below Success (0); Normal aliases Success.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum EquipmentSearchResultCode
	{
		Success = 0
		, MissingParameters = 1
		, Error = 2
		, Unknown = -1
		, Normal = Success
	}
}
