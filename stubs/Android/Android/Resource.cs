// Stand-in for Mono.Android (Xamarin.Android): Android.Resource (framework resource ids) and Android.Manifest (permission names).
namespace Android
{
	/// <summary>
	/// Only a few framework ids are defined here; the real Android.Resource nested classes hold
	/// many more.
	/// </summary>
	public sealed class Resource
	{
		public sealed class Attribute
		{
			public const int StateChecked = 0x010100a0;
			public const int StatePressed = 0x010100a7;
		}

		public sealed class Drawable
		{
			public const int IcDialogAlert = 0x01080027;
		}

		public sealed class Id
		{
			public const int Content = 0x01020002;
			public const int Empty = 0x01020004;
			public const int List = 0x0102000a;
			public const int Text1 = 0x01020014;
		}

		public sealed class Layout
		{
			public const int SimpleListItem1 = 0x01090003;
			public const int SimpleSpinnerItem = 0x01090008;
			public const int SimpleSpinnerDropDownItem = 0x01090009;
		}

		public sealed class String
		{
			public const int Ok = 0x0104000a;
		}
	}

	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string Camera = "android.permission.CAMERA";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}
}
