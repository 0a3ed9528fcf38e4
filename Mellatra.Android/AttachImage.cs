/*
 * Lets the user pick a gallery image or take a photo, then returns its path to the calling
 * activity and, when a work order ID was passed in, uploads it as an attachment to that work
 * order. OnCreate reads the extras, builds the progress dialog and a three-item chooser, and asks
 * for camera and image-read permissions; the chooser appears only once they are granted. A choice
 * starts either a gallery pick or a camera capture, and both come back through OnActivityResult.
 * That method turns the result into a file path, scales the image with BitmapHelper, and then
 * either uploads it or finishes. For camera shots, imageFile and imageUri are set in
 * TryTakePicture and read back in FromCamera, and the file path is kept in the instance state so
 * it survives the activity being recreated.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text.Format;
using Android.Widget;
using System.Linq;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using AndroidX.Core.Content;
using Mellatra.Core;
using Uri = Android.Net.Uri;
using Environment = Android.OS.Environment;

namespace Mellatra.Android
{
	[Activity(Label = "MRI Peltatix Mobile",ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]
	public class AttachImage : Activity, IDialogInterfaceOnCancelListener
	{
		protected override void OnCreate(Bundle bundle)
		{
			// A missing extra keeps the field's initial 0, and 0 later means the image is only
			// returned to the caller, never uploaded.
			workOrderID = Intent.GetIntExtra("WorkOrderID", workOrderID);
			// The module is stored as an int extra and cast back, falling back to ServiceRequest
			// when it is absent.
			module = (Core.Module)Intent.GetIntExtra("Module", (int)Core.Module.ServiceRequest);

			base.OnCreate(bundle);

			progress = new ProgressDialog(this);

			progress.SetMessage(Core.AppGlobal.Resources.GetString("Uploading_Attachment_Please_Wait"));
			progress.SetCancelable(false);
			progress.Indeterminate = true;

			String[] items = {
				Core.AppGlobal.Resources.GetString("chooseGallery"),
				Core.AppGlobal.Resources.GetString("takePhoto"),
				Core.AppGlobal.Resources.GetString("CANCEL")
			};

			// The item order in items fixes the indices that OnDialogClick switches on: 0 gallery,
			// 1 camera, 2 cancel.
			alert = new AlertDialog.Builder(this)
				.SetCancelable(true)
				.SetOnCancelListener(this)
				.SetItems(items, OnDialogClick);

			RequestCameraPermission();
		}

		private void RequestCameraPermission()
		{
			var permissionReadExternalStorage = Manifest.Permission.ReadExternalStorage;
			// From API 33 (Tiramisu) image reads need ReadMediaImages instead of the storage
			// permission.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
			{
				permissionReadExternalStorage = Manifest.Permission.ReadMediaImages;
			}

			// When the helper reports Granted at once the chooser opens here; otherwise it opens
			// from OnRequestPermissionsResult.
			var permissionCheckResult = UiHelper.RequestAppPermissions(this, new string[] { Manifest.Permission.Camera, permissionReadExternalStorage }, requestCode: CameraRequestCode);

			if (permissionCheckResult == Permission.Granted)
			{
				alert.Show();
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			// Every requested permission must be granted; one denial leads to the error path
			// below.
			var isAllPermissionGranted = grantResults.All(p => p == Permission.Granted);

			if (requestCode == CameraRequestCode && isAllPermissionGranted)
			{
				alert.Show();
			}
			else
			{
				// The cancel callback only sets a Canceled result for the caller.
				UiHelper.ShowPermissionsError(this, Core.AppGlobal.Resources.GetString("new_attachment_permission_error"), null, null, null, true, () =>
				{
					SetResult(Result.Canceled, new Intent());
					return;
				});
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// save image file path
			if (imageFile != null)
			{
				// The camera app may run while this activity is destroyed, and without the saved
				// path FromCamera would find imageFile null and return an empty path.
				outState.PutString("cameraImageUri", imageFile.ToString());
			}
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);
			// recall image file path
			if (savedInstanceState.ContainsKey("cameraImageUri"))
			{
				Uri imgUri = Uri.Parse(savedInstanceState.GetString("cameraImageUri"));
				// The saved string is the file's path, so it is parsed and turned back into a File
				// for FromCamera.
				imageFile = new Java.IO.File(imgUri.ToString());
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			progress.Dispose();
			alert.Dispose();
		}

		private void OnDialogClick(object sender, DialogClickEventArgs e)
		{
			switch (e.Which)
			{
				case 0: // Gallery
					TryGetFromGallery();
					break;
				case 1: // TakePhoto
					TryTakePicture();
					break;
				default: // Cancel
					Finish();
					break;
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			Intent intent = new Intent();
			string imagePath = string.Empty;

			if (resultCode == Result.Ok)
			{
				// These request codes match the ones passed to StartActivityForResult in
				// TryGetFromGallery (1) and TryTakePicture (2).
				switch (requestCode)
				{
					case 1: // Gallery
						imagePath = FromGallery(data);
						break;
					case 2: // TakePhoto
						imagePath = FromCamera();
						break;
				}
			}
			else if (resultCode == Result.Canceled)
			{
				SetResult(Result.Canceled, intent);
				this.Finish();
			}

			Console.WriteLine("ImagePath -> " + imagePath);
			if (!string.IsNullOrEmpty(imagePath))
			{
				imagePath = BitmapHelper.ScaleBitmap(this, imagePath, this.ContentResolver);
			}

			intent.PutExtra("ImagePath", imagePath);
			// A path starting with http or https means the picked gallery item is not a local
			// file, so the user is told and the gallery opens again instead of a result being set.
			if (imagePath.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || imagePath.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
			{
				UiHelper.Ok(this,
					Core.AppGlobal.Resources.GetString("Attachment_Online_Image_Support_Alert"),
				() =>
				{
					TryGetFromGallery();
				});
			}
			else
			{
				SetResult(Result.Ok, intent);
				// The upload needs both a path and a work order; otherwise the activity just
				// finishes and the path goes back to the caller in the ImagePath extra.
				if (imagePath != string.Empty && workOrderID != 0)
				{
					AddAttachmentToData(imagePath);
				}
				else
				{
					this.Finish();
				}
			}
		}

		private void TryGetFromGallery()
		{
			// ActionPick on the external images content URI asks for one image, and its content
			// URI comes back in data.Data.
			Intent photoIntent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
			StartActivityForResult(photoIntent, 1);
		}

		private void TryTakePicture()
		{
			if (IsThereAnAppToTakePictures())
			{
				//create folder
				var folder = new Java.IO.File(
					Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures),
					Album);
				// Mkdirs also creates any missing parent folders.
				if (!folder.Exists())
				{
					folder.Mkdirs();
				}

				var intent = new Intent(MediaStore.ActionImageCapture);		
				// The second-level timestamp gives each photo its own name; if that file already
				// exists, no capture is started.
				var timestamp = DateFormat.Format("yyyyMMddHHmmss", new Java.Util.Date());
				imageFile = new Java.IO.File(folder, string.Format("Peltatix_{0}.jpg", timestamp));

				if (!imageFile.Exists())
				{
					try
					{
						imageFile.CreateNewFile();
						
						// From Android M this code shares the file through a FileProvider content
						// URI with read/write grants; older versions pass a plain file URI.
						if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
						{
							imageUri = FileProvider.GetUriForFile(this,
								Core.Constants.FileProviderAuthority, imageFile);

							intent.AddFlags(ActivityFlags.GrantReadUriPermission);
							intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
						}
						else
						{
							 imageUri = Uri.FromFile(imageFile);
						}

						intent.PutExtra(MediaStore.ExtraOutput, imageUri);
						StartActivityForResult(intent, 2);
					}
					catch (Exception ex)
					{
						// The error callback finishes the activity, so a file that cannot be
						// created ends the flow.
						UiHelper.NotifyAppError(this, ex, this.Finish);
					}
				}
			}
			else
			{
				Toast.MakeText(this, Core.AppGlobal.Resources.GetString("no_camera"), ToastLength.Short).Show();
			}
		}

		public void OnCancel(IDialogInterface dialog)
		{
			// Cancelling the chooser returns Canceled with an empty intent.
			SetResult(Result.Canceled, new Intent());
			alert.Dispose();
			this.Finish();
		}

		private bool IsThereAnAppToTakePictures()
		{
			var intent = new Intent(MediaStore.ActionImageCapture);
			// Only activities matching the default category count, so the camera option works only
			// when at least one such app is installed.
			var availableActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
			return availableActivities.Any(); ;
		}

		private string FromGallery(Intent data)
		{
			// The projection asks only for the Data column, which holds the picked image's
			// file-system path; a null value becomes an empty string.
			using (var cursor = ContentResolver.Query(data.Data, folderProjections, null, null, null))
			{
				cursor.MoveToFirst();
				int colIndex = cursor.GetColumnIndex(folderProjections[0]);
				return cursor.GetString(colIndex) ?? string.Empty;
			}
		}

		private string FromCamera()
		{
			// With no photo file (for example, one not restored) the result is empty, so nothing
			// is uploaded.
			if (imageFile == null)
				return string.Empty;

			// Notifies observers of imageUri that the camera has written to it.
			ContentResolver.NotifyChange(imageUri, null);
			return imageFile.AbsolutePath;
		}

		private void AddAttachmentToData(string imagePath)
		{
			// On a valid save the activity finishes; on an invalid result the error is shown and
			// the chooser reopens so the user can try again, and the last callback also reopens
			// the chooser.
			UiHelper.DataBindAsync<Core.SaveResult>(
				this,
				Data.FileAttachments.Create(new FileAttachment { FileName = imagePath, WorkOrderID = workOrderID},module),
				result =>
				{
					if (result.IsValid)
					{
						this.Finish();
					}
					else
					{
						GlobalHelper.NotifyGeneralError(this, result,
							() =>
							{
								alert.Show();
							});
					}
				}, true,
				Core.AppGlobal.Resources.GetString("Uploading_Attachment_Please_Wait"),
				() =>
				{
					alert.Show();
				});
		}

		private const string Album = "PeltatixPhotos";
		/// <summary>
		/// Used only as the permission request code, checked in OnRequestPermissionsResult.
		/// </summary>
		private const int CameraRequestCode = 1;
		/// <summary>
		/// Shared by FromGallery, which reads the first column of this projection.
		/// </summary>
		private static readonly string[] folderProjections = new string[] { MediaStore.MediaColumns.Data };

		private int workOrderID = 0;
		private AlertDialog.Builder alert;
		private ProgressDialog progress;
		private Java.IO.File imageFile;
		private Uri imageUri;

		private Core.Module module;
	}
}
