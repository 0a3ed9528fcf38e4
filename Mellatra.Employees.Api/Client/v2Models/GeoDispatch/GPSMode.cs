/*
 * HighAccuracy aliases WIFIGPS (1); no member is 0, so default(GPSMode) is unnamed.
 */
namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
	public enum GPSMode
	{
		WIFIGPS = 1
		, GPS = 2
		, HighAccuracy = WIFIGPS
		, BatterySaving = 3
	}
}
