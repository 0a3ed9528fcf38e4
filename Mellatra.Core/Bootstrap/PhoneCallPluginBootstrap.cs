/*
 * Lets MvvmCross load the PhoneCall plugin at startup through the plugin's PluginLoader bootstrap
 * action.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.PhoneCall;

namespace Mellatra.Core.Bootstrap
{
    public class PhoneCallPluginBootstrap
        : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
