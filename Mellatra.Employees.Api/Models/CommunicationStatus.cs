/*
 * Completed aliases Complete, so both are 1 and compare equal.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum CommunicationStatus
	{
		Pending = 0
		, Complete = 1
		, Failed = 2
		, CommError = 3
		, Completed = Complete
	}
}
