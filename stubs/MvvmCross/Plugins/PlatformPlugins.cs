// Stand-in for MvvmCross 3 (Cirrious) Email, PhoneCall, Color, PictureChooser plugins and Cheesebaron SMS: task interfaces and loaders.
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.Email
{
	public interface IMvxComposeEmailTask
	{
		void ComposeEmail(string to, string cc, string subject, string body, bool isHtml);
	}

	public class PluginLoader : MvxPlatformPluginLoaderBase
	{
		public static readonly PluginLoader Instance = new PluginLoader();
	}
}

namespace Cirrious.MvvmCross.Plugins.PhoneCall
{
	public interface IMvxPhoneCallTask
	{
		void MakePhoneCall(string name, string number);
	}

	public class PluginLoader : MvxPlatformPluginLoaderBase
	{
		public static readonly PluginLoader Instance = new PluginLoader();
	}
}

namespace Cirrious.MvvmCross.Plugins.Color
{
	public class PluginLoader : MvxPlatformPluginLoaderBase
	{
		public static readonly PluginLoader Instance = new PluginLoader();
	}
}

namespace Cirrious.MvvmCross.Plugins.PictureChooser
{
	public interface IMvxPictureChooserTask
	{
		void TakePicture(int maxPixelDimension, int percentQuality, System.Action<System.IO.Stream> pictureAvailable, System.Action assumeCancelled);
	}

	public class PluginLoader : MvxPlatformPluginLoaderBase
	{
		public static readonly PluginLoader Instance = new PluginLoader();
	}
}

namespace Cheesebaron.MvxPlugins.SMS
{
	public interface ISmsTask
	{
		void SendSMS(string body, string phoneNumber);
	}

	public class PluginLoader : MvxPlatformPluginLoaderBase
	{
		public static readonly PluginLoader Instance = new PluginLoader();
	}
}
