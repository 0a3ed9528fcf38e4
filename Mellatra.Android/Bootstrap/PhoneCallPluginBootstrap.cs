/*
 * Hooks the MvvmCross phone call plugin loader into setup as a bootstrap action.
 */
using Cirrious.CrossCore.Plugins;

namespace Mellatra.Android.Bootstrap
{
    public class PhoneCallPluginBootstrap : MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.PhoneCall.PluginLoader>
    {
    }
}
