/*
 * Hooks the MvvmCross colour plugin loader into setup as a bootstrap action.
 */
using Cirrious.CrossCore.Plugins;

namespace Mellatra.Android.Bootstrap
{
    public class ColorPluginBootstrap : MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Color.PluginLoader>
    {
    }
}
