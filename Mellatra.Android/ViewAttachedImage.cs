/*
 * Shows an image file full screen for the path and name passed in the intent, with an optional
 * remove action. The image is decoded at a reduced size for the screen and rotated to match its
 * EXIF orientation. A decode failure shows an error and closes the screen. When IsAttach is set, a
 * remove button asks for confirmation and returns Result.Ok, which is the caller's signal to
 * remove the attachment.
 */
using System;
using Mellatra.Core;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Media;
using Java.IO;


namespace Mellatra.Android
{
	[Activity(Label = "ViewAttachedImage",ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class ViewAttachedImage : ScreenBase
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.ViewAttachedImage);
			this.FindViewById(Resource.Id.header_wrapper).SetBackgroundResource(Resource.Drawable.AppBar1);
			base.setBackButton();

			FindViewById<TextView>(Resource.Id.txtRemove).Text = Core.AppGlobal.Resources.GetString("remove_Button");

			string filePath = Intent.GetStringExtra("ImagePath") ?? "";
			string fileName = Intent.GetStringExtra("ImageName") ?? "";


			bool isAttachMent =Intent.GetBooleanExtra("IsAttach", false);

			// With no path there is nothing to show, so the activity closes at once.
			if (filePath == "")
			{
				Finish();
				return;
			}
			else
			{
				SetHeaderTitle(fileName);

				if (isAttachMent)
				{
					FindViewById(Resource.Id.removeLayout).Visibility = ViewStates.Visible;
					FindViewById(Resource.Id.removeLayout).Click += OnRemoveClick;
				}

				
				var imageView = FindViewById<ImageView>(Resource.Id.imageView1);
				try {
				// Decoding targets half the screen's width and height, keeping memory use below a
				// full-resolution bitmap.
				using (var bmp = DecodeSampledBitmapFromResource(filePath,this.Resources.DisplayMetrics.WidthPixels/2,this.Resources.DisplayMetrics.HeightPixels/2))
				{
					if( bmp != null )
					{
						Matrix matrix = new Matrix();
						matrix.PostRotate(GetCameraPhotoOrientation(filePath));
						// Creates a rotated copy using the matrix, with filtering on so the
						// rotated pixels are smoothed.
						Bitmap rotatedBitmap = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true);
						imageView.SetImageBitmap(rotatedBitmap);
					}
					else
					{
							GlobalHelper.NotifyGeneralError(this, Core.AppGlobal.Resources.GetString("error_download_image"),
										"",
										() => { Finish(); });
					}
				}
				}
					catch (Exception)
				{
					GlobalHelper.NotifyGeneralError(this, Core.AppGlobal.Resources.GetString("error_download_image"),
								"",
								() => { Finish(); });
				}
				imageView.Dispose();
			}


		}

		public static int GetCameraPhotoOrientation(string imagePath)
		{
			int rotate = 0;
			var imageFile = new File(imagePath);
			var exif = new ExifInterface(imageFile.AbsolutePath);
			// Images without an orientation tag count as Normal, giving no rotation.
			var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, System.Convert.ToInt32(ImageOrientation.Normal));
			ImageOrientation orientation2 = (ImageOrientation)Enum.Parse(typeof(ImageOrientation), orientation.ToString());
			// Orientations other than the four listed leave the rotation at 0.
			switch (orientation2)
			{
				case ImageOrientation.Rotate270:
					rotate = 270;
					break;
				case ImageOrientation.Rotate180:
					rotate = 180;
					break;
				case ImageOrientation.Rotate90:
					rotate = 90;
					break;
				case ImageOrientation.Normal:
					rotate = 0;
					break;
			}

			return rotate;
		}

		void OnRemoveClick(object sender, EventArgs e) 
		{
			var result = new Intent();
			AlertDialog.Builder alert = new AlertDialog.Builder(this);
			alert.SetCancelable(false);
			alert.SetPositiveButton(Core.AppGlobal.Resources.GetString("OK"), (senderAlert, args) =>
			{
				// The result intent carries no extras; the Ok code alone tells the caller to
				// remove the image.
				SetResult(Result.Ok, result);
				this.Finish();
			});
			alert.SetNegativeButton(Core.AppGlobal.Resources.GetString("CANCEL"), (senderAlert, args) => { });
			alert.SetMessage(Core.AppGlobal.Resources.GetString("are_you_sure"));
			alert.Show();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribes the handler that was added in OnCreate when the image is an attachment.
			FindViewById(Resource.Id.removeLayout).Click -= OnRemoveClick;
			GC.Collect();
		}

		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Raw height and width of image
			float height = options.OutHeight;
			float width = options.OutWidth;
			double inSampleSize = 1D;

			// For example, a 4000x3000 image with a 540x960 request is wider than tall, so the
			// factor is 3000 / 960 = 3.125, truncated to 3.
			if (height > reqHeight || width > reqWidth)
			{
				inSampleSize = width > height
								 ? height / reqHeight
								 : width / reqWidth;
			}
			return (int)inSampleSize;
		}

		public static Bitmap DecodeSampledBitmapFromResource(string filePath, int reqWidth, int reqHeight)
		{
			// First decode with inJustDecodeBounds=true to check dimensions
			var options = new BitmapFactory.Options { InJustDecodeBounds = true };
			// With InJustDecodeBounds set, only OutWidth and OutHeight are filled and no pixel
			// data is allocated.
			BitmapFactory.DecodeFile(filePath, options);
			// Calculate inSampleSize
			options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
			// Decode bitmap with inSampleSize set
			options.InJustDecodeBounds = false;
			// The second pass decodes the pixels, scaled down by the computed sample size.
			return BitmapFactory.DecodeFile(filePath, options);
		}

	}
}
