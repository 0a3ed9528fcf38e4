/*
 * Hooks the MvvmCross messenger plugin loader into setup as a bootstrap action.
 */
using Cirrious.CrossCore.Plugins;

namespace Mellatra.Android.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Messenger.PluginLoader>
    {
    }
}
