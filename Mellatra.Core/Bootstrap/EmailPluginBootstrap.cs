/*
 * Lets MvvmCross load the Email plugin at startup through the plugin's PluginLoader bootstrap
 * action.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Email;

namespace Mellatra.Core.Bootstrap
{
    public class EmailPluginBootstrap
        : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
