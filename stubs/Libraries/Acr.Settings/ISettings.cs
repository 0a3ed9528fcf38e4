// Stand-in for Acr.Settings' ISettings (not served here): the app only registers it; its own settings go
// through ISettingsProvider.
namespace Acr.Settings
{
	public interface ISettings
	{
	}
}
