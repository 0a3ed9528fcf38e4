/*
 * Chooses AssigneeAdapter's list; Employees is its default and fallback.
 */
namespace Mellatra.Android.Activities.PropertyManager
{
	public enum AssigneeAdapterDataType
	{
		Employees,
		Vendor,
		Pool
	}
}
