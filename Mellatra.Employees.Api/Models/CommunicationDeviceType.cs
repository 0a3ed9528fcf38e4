/*
 * Phone aliases Voice, so both are 3 and compare equal.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum CommunicationDeviceType
	{
		None = 0
		, Email = 1
		, SMS = 2
		, Voice = 3
		, Phone = Voice
	}
}
