/*
 * Default and None both alias NotStarted, which is 0 as the first member.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum ImpairmentStatus
	{
		NotStarted 
		, Started 
		, Completed
		, Default = NotStarted
		, None = NotStarted
	}
}
