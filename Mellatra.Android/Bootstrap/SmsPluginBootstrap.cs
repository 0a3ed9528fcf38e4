/*
 * Hooks the SMS plugin loader into setup as a bootstrap action.
 */
using Cirrious.CrossCore.Plugins;

namespace Mellatra.Android.Bootstrap
{
    public class SmsPluginBootstrap : MvxPluginBootstrapAction<Cheesebaron.MvxPlugins.SMS.PluginLoader>
    {
    }
}
