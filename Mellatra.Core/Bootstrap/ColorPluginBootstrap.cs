/*
 * Lets MvvmCross load the Color plugin at startup through the plugin's PluginLoader bootstrap
 * action.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Color;

namespace Mellatra.Core.Bootstrap
{
	public class ColorPluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{}
}
