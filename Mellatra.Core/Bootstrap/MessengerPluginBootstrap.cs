/*
 * Lets MvvmCross load the Messenger plugin at startup through the plugin's PluginLoader bootstrap
 * action.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Bootstrap
{
	public class MessengerPluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{}
}
