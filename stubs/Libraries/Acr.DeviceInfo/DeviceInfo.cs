// Stand-in for Acr.DeviceInfo's DeviceInfo (not served here): the app's version is the running program's
// (the entry assembly's informational version, without a build suffix, else its assembly version).
using System.Reflection;

namespace Acr.DeviceInfo
{
	public class DeviceInfo : IDeviceInfo
	{
		public static IDeviceInfo Instance { get; set; } = new DeviceInfo();

		public string AppVersion
		{
			get
			{
				var assembly = Assembly.GetEntryAssembly() ?? typeof(DeviceInfo).Assembly;
				var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
				if (informational != null && !string.IsNullOrEmpty(informational.InformationalVersion))
					return informational.InformationalVersion.Split('+')[0];
				return assembly.GetName().Version.ToString();
			}
		}
	}
}
