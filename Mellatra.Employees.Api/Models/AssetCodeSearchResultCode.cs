/*
 * Four outcomes, each with an upper-case alias of equal value, so for example NO_EQUIPMENT_FOUND
 * and AssetTagNotFound both equal 3.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum AssetCodeSearchResultCode
	{
		Success = 0
		, EquimentNotScopedToYourProperty = 1
		, Error = 2
		, AssetTagNotFound = 3
		, ONE_EQUIPMENT_FOUND_WITH_PERMISSION = Success
		, NO_PERMISSION_FOR_ANY_EQUIPMENT_TO_ACCESS = EquimentNotScopedToYourProperty
		, ERROR = Error
		, NO_EQUIPMENT_FOUND = AssetTagNotFound
	}
}
