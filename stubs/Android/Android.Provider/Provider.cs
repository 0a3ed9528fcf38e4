// Stand-in for Mono.Android (Xamarin.Android): Android.Provider (MediaStore, Settings action names).
namespace Android.Provider
{
	public sealed class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public sealed class MediaColumns
		{
			public const string Data = "_data";
		}

		public sealed class Images
		{
			public sealed class Media
			{
				public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
			}
		}
	}

	public sealed class Settings
	{
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
	}
}
