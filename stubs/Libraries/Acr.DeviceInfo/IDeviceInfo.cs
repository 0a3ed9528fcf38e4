// Stand-in for Acr.DeviceInfo's IDeviceInfo (not served here): facts about the device and the app.
namespace Acr.DeviceInfo
{
	public interface IDeviceInfo
	{
		string AppVersion { get; }
	}
}
