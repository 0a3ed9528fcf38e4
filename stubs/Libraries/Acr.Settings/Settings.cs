// Stand-in for Acr.Settings' Settings (not served here): the local settings store the app registers as ISettings.
namespace Acr.Settings
{
	public class Settings : ISettings
	{
		public static ISettings Local { get; set; } = new Settings();
	}
}
