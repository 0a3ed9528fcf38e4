// Stand-in for MvvmCross 3 (Cirrious) Droid: the platform parts of the Email, PhoneCall and PictureChooser plugins and of Cheesebaron's SMS plugin.
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Droid.Views;

namespace Cirrious.MvvmCross.Plugins.Email.Droid
{
	public class Plugin : IMvxPlugin
	{
		public void Load()
		{
			Mvx.RegisterType<IMvxComposeEmailTask, MvxComposeEmailTask>();
		}
	}

	/// <summary>Opens the mail app with an ACTION_SEND intent (recipient, cc, subject, body).</summary>
	public class MvxComposeEmailTask : MvxAndroidTask, IMvxComposeEmailTask
	{
		public void ComposeEmail(string to, string cc, string subject, string body, bool isHtml)
		{
			var intent = new Intent(Intent.ActionSend);
			intent.SetType(isHtml ? "text/html" : "message/rfc822");
			if (!string.IsNullOrEmpty(to))
				intent.PutExtra(Intent.ExtraEmail, new[] { to });
			if (!string.IsNullOrEmpty(cc))
				intent.PutExtra(Intent.ExtraCc, new[] { cc });
			intent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);
			intent.PutExtra(Intent.ExtraText, body ?? string.Empty);
			StartActivity(intent);
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.PhoneCall.Droid
{
	public class Plugin : IMvxPlugin
	{
		public void Load()
		{
			Mvx.RegisterType<IMvxPhoneCallTask, MvxPhoneCallTask>();
		}
	}

	/// <summary>Opens the dialer with the number (ACTION_DIAL, tel: URI).</summary>
	public class MvxPhoneCallTask : MvxAndroidTask, IMvxPhoneCallTask
	{
		public void MakePhoneCall(string name, string number)
		{
			var intent = new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse("tel:" + (number ?? string.Empty)));
			StartActivity(intent);
		}
	}
}

namespace Cheesebaron.MvxPlugins.SMS.Droid
{
	public class Plugin : IMvxPlugin
	{
		public void Load()
		{
			Mvx.RegisterType<ISmsTask, SmsTask>();
		}
	}

	/// <summary>Opens the messaging app with the number and text (ACTION_SENDTO, sms: URI, "sms_body" extra).</summary>
	public class SmsTask : MvxAndroidTask, ISmsTask
	{
		public void SendSMS(string body, string phoneNumber)
		{
			var intent = new Intent(Intent.ActionSendto, global::Android.Net.Uri.Parse("sms:" + (phoneNumber ?? string.Empty)));
			intent.PutExtra("sms_body", body ?? string.Empty);
			StartActivity(intent);
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.PictureChooser.Droid
{
	public class Plugin : IMvxPlugin
	{
		public void Load()
		{
			Mvx.RegisterType<IMvxPictureChooserTask, MvxPictureChooserTask>();
		}
	}

	/// <summary>
	/// Asks the camera (ACTION_IMAGE_CAPTURE, output to a cache file) from the top activity; the result comes
	/// back through the Mvx activity's OnActivityResult. The picture is handed over as a JPEG, down-sampled by
	/// powers of two towards maxPixelDimension; a cancelled or failed capture calls assumeCancelled.
	/// </summary>
	public class MvxPictureChooserTask : MvxAndroidTask, IMvxPictureChooserTask
	{
		public const int TakePictureRequestCode = 30001;

		public void TakePicture(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
		{
			var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
			var file = new Java.IO.File(context.FilesDir, "mvx_picture_" + Guid.NewGuid().ToString("N") + ".jpg");
			var intent = new Intent(MediaStore.ActionImageCapture);
			intent.PutExtra(MediaStore.ExtraOutput, global::Android.Net.Uri.FromFile(file));

			var source = Mvx.Resolve<IMvxIntentResultSource>();
			EventHandler<MvxIntentResultEventArgs> handler = null;
			handler = (sender, result) =>
			{
				if (result.RequestCode != TakePictureRequestCode)
					return;
				source.Result -= handler;
				var picture = result.ResultCode == Result.Ok ? ReadPicture(context, file, result.Data, maxPixelDimension, percentQuality) : null;
				if (picture == null)
					assumeCancelled();
				else
					pictureAvailable(picture);
			};
			source.Result += handler;
			if (!StartActivityForResult(TakePictureRequestCode, intent))
			{
				source.Result -= handler;
				assumeCancelled();
			}
		}

		private static Stream ReadPicture(Context context, Java.IO.File file, Intent data, int maxPixelDimension, int percentQuality)
		{
			Bitmap bitmap = null;
			if (System.IO.File.Exists(file.AbsolutePath))
				bitmap = Decode(() => System.IO.File.OpenRead(file.AbsolutePath), maxPixelDimension);
			else if (data != null && data.Data != null)
				bitmap = Decode(() => context.ContentResolver.OpenInputStream(data.Data), maxPixelDimension);
			if (bitmap == null)
				return null;
			var output = new MemoryStream();
			bitmap.Compress(Bitmap.CompressFormat.Jpeg, percentQuality, output);
			output.Position = 0;
			return output;
		}

		private static Bitmap Decode(Func<Stream> open, int maxPixelDimension)
		{
			var bounds = new BitmapFactory.Options { InJustDecodeBounds = true };
			using (var stream = open())
				BitmapFactory.DecodeStream(stream, null, bounds);
			if (bounds.OutWidth <= 0 || bounds.OutHeight <= 0)
				return null;
			var sample = 1;
			while (maxPixelDimension > 0 && Math.Max(bounds.OutWidth, bounds.OutHeight) / (sample * 2) >= maxPixelDimension)
				sample *= 2;
			using (var stream = open())
				return BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options { InSampleSize = sample });
		}
	}
}
