/*
 * Hooks the MvvmCross email plugin loader into setup as a bootstrap action.
 */
using Cirrious.CrossCore.Plugins;

namespace Mellatra.Android.Bootstrap
{
    public class EmailPluginBootstrap : MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Email.PluginLoader>
    {
    }
}
