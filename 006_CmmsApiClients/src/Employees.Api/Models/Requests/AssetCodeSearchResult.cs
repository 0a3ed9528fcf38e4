namespace Mellatra.Employees.Api.Models
{
	public enum AssetCodeSearchResultCode
	{
		Success = 0
		, EquimentNotScopedToYourProperty = 1
		, Error = 2
		, AssetTagNotFound = 3
	}
}
