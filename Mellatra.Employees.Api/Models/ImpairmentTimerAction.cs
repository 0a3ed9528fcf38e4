/*
 * Start is 0 and therefore the default; Stop is 1.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum ImpairmentTimerAction
	{
		Start = 0
		, Stop = 1
	}
}
