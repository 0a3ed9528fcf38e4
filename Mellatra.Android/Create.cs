/*
 * Collects the fields of a new maintenance work order on an Android screen, cascades property,
 * building, floor, suite, tenant and contact choices, keeps up to five photo attachments, and
 * submits them all through TrWorkOrders.Create. OnCreate reads optional inspection-task extras
 * that pre-fill and lock some fields, looks up every view, and starts loading properties unless
 * the device is offline. OnResume and OnPause attach and detach the selection and click handlers
 * in matching pairs. Picking a property loads request types, buildings and tenants in one async
 * call; a building then loads floors, a floor loads suites, and a tenant loads contacts. Photos
 * arrive from AttachImage under request code 1 and are removed through ViewAttachedImage under
 * request code 2, and a reset, the back button or a successful save deletes the photo files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.Controller;
using Mellatra.Android.Activities.Create;
using Mellatra.Android.Activities.Inspections.MyWork;
using Mellatra.Android.Activities.Inspections.Overview;
using Mellatra.Android.Controls;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
// ReSharper disable InconsistentNaming

namespace Mellatra.Android
{
	[Activity(Label = "Create", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
	public class Create : ScreenBase
	{
		/// <summary>
		/// Slot index in fileAttachment of the thumbnail last opened for preview. It is -1 until a
		/// thumbnail is tapped, and RemoveAttach(false) uses it to know which slot to drop.
		/// </summary>
		private int previewedPos = -1;
		private TextDropBox instructionDropDown;
		private RelativeLayout attachBtn;
		/// <summary>
		/// Employee returned by the assignee dialog. When it is null, no EmployeeAssignedId is set
		/// on the create request.
		/// </summary>
		private GenericListView empData;
		private PropertyPicker propertyDropDown;
		private ASpinner tenantDropDown;
		private ASpinner contactDropDown;
		private ASpinner buildingDropDown;
		private ASpinner floorDropDown;
		private ASpinner suiteDropDown;
		private ASpinner requestTypeDropDown;
		private TextView propertyLabel;
		private TextView buildingLabel;
		private TextView tenantLabel;
		private TextView contactLabel;
		private TextView floorLabel;
		private TextView suiteLabel;
		private TextView requestTypeLabel;
		private TextView assigneeLabel;
		private TextView assigneeTextView;
		/// <summary>
		/// Placeholder entry with ID -1 and an empty name. It is inserted at the top of loaded
		/// request type lists, and it is the only entry while no property's types are loaded.
		/// </summary>
		private readonly GenericListView blankData = new GenericListView { ID = -1, Name = string.Empty };
		/// <summary>
		/// Null while there are no photos, otherwise a five-slot array whose filled slots are kept
		/// at the front. Because of that, the first null index is both the photo count and the next
		/// free slot.
		/// </summary>
		private FileAttachment[] fileAttachment;
		/// <summary>
		/// Property from the launching inspection task. A value above 0 becomes the selected
		/// property, locks the property picker, and is kept through a reset.
		/// </summary>
		private int inspTaskPropertyId;
		private int inspTaskBuildingId;
		/// <summary>
		/// Area from the inspection task. When it matches a loaded floor, that floor is selected
		/// and locked, and a reset reselects it.
		/// </summary>
		private int inspTaskAreaId;
		private int inspTaskId;
		/// <summary>
		/// When true, the attach button is hidden for the life of the screen, and a reset does not
		/// rewire it.
		/// </summary>
		private bool inspDisableAttachments;
		private string inspTaskInstructions;
		/// <summary>
		/// Chooses the list that the inspection confirmation screen returns to and the event names
		/// recorded after a successful save.
		/// </summary>
		private bool fromInspectionTaskDetail;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Create);

			// Each extra defaults to 0, null or false, so a launch without an inspection task
			// leaves all task-specific behaviour off.
			inspTaskPropertyId = Intent.GetIntExtra("PropertyId", 0);
			inspTaskInstructions = Intent.GetStringExtra("Instructions");
			inspDisableAttachments = Intent.GetBooleanExtra("DisableAttachments", false);
			inspTaskAreaId = Intent.GetIntExtra("AreaId", 0);
			inspTaskBuildingId = Intent.GetIntExtra("BuildingId", 0);
			inspTaskId = Intent.GetIntExtra("InspectionTaskId", 0);
			fromInspectionTaskDetail = Intent.GetBooleanExtra("FromInspectionTaskDetail", false);

			FindViewById<TextView>(Resource.Id.attach_textview).Text = Mellatra.Core.AppGlobal.Resources.GetString("attachPhoto").ToUpper();
			FindViewById<TextView>(Resource.Id.Resettxt).Text = Mellatra.Core.AppGlobal.Resources.GetString("button_reset");
			FindViewById<TextView>(Resource.Id.Createbtn).Text = Mellatra.Core.AppGlobal.Resources.GetString("Create");

			// These calls only look up views, set label text and hide dependent spinners. They
			// must run before the offline check below, because OnResume subscribes to these fields
			// even when that check returns early.
			SetupPropertyTextDropBox();
			SetupAssigneeTextDropBox();
			SetupBuildingTextDropBox();
			SetupContactTextDropBox();
			SetupFloorTextDropBox();
			SetupRequestTypeTextDropBox();
			SetupSuiteTextDropBox();
			SetupTenantTextDropBox();
			SetupInstructionsTextDropBox(inspTaskInstructions);

			// The task's property is stored as the globally selected property before the property
			// picker is data-bound at the end of this method.
			if (inspTaskPropertyId > 0)
			{
				Mellatra.Core.AppGlobal.SelectedPropertyID = inspTaskPropertyId;
			}

			// A button hidden here also gets no click handler, because OnResume wires the attach
			// click only while the button is visible.
			if (inspDisableAttachments)
			{
				FindViewById<RelativeLayout>(Resource.Id.create_tropen_attach_rb).Visibility = ViewStates.Gone;
			}

			var scrollview = FindViewById<ScrollView>(Resource.Id.create_tropen_scrollview);
			scrollview.SmoothScrollTo(0, 0);

			// Hide Sync button as its not required here
			FindViewById(Resource.Id.syncNotNeeded).Visibility = ViewStates.Invisible;

			GlobalHelper.WOId = 0;

			// if user is offline then alert him/her
			if (Mellatra.Core.AppGlobal.IsOnline() == false)
			{
				// to stop further execution of creation process
				var alertDialog = new AlertDialog.Builder(this);
				// The dialog cannot be cancelled, so its OK button is the only way out; it
				// finishes this screen and opens Home.
				alertDialog.SetCancelable(false);
				alertDialog.SetTitle(Mellatra.Core.AppGlobal.Resources.GetString("no_internet_create_warning"));
				alertDialog.SetPositiveButton(Mellatra.Core.AppGlobal.Resources.GetString("OK"), (s, e) => {
					Finish();
					StartActivity(typeof(Home));
				});
				alertDialog.Show();
				// Returning here skips SetupPropertySpinner, so no property or dependent data is
				// requested while offline.
				return;
			}

			SetupPropertySpinner();
		}

		protected override void OnResume()
		{
			ScreenName = "Create TR";
			base.OnResume();
			SetHeaderBackgroundColor(Resource.Color.TrGreen);
			SetHeaderTitle(Mellatra.Core.AppGlobal.Resources.GetString("CREATE_WORK_ORDER"));
			// Each subscription here has a matching unsubscription in OnPause. This keeps handlers
			// from stacking when the screen resumes after AttachImage or ViewAttachedImage.
			propertyDropDown.PropertyChanged += OnPropertyChanged;
			buildingDropDown.SelectionMade += OnBuildingSelected;
			tenantDropDown.SelectionMade += OnTenantSelected;
			floorDropDown.SelectionMade += OnFloorSelected;
			assigneeTextView.Click += OnAssigneeClick;
			FindViewById<TextView>(Resource.Id.Resettxt).Click += OnCancelBtnClick;
			FindViewById<TextView>(Resource.Id.Createbtn).Click += OnCreateBtnClick;
			// OnCreate never assigns attachBtn, so it is looked up here on first use.
			if (attachBtn == null)
			{
				attachBtn = FindViewById<RelativeLayout>(Resource.Id.create_tropen_attach_rb);
			}

			// The click is wired only while the button is visible, which leaves the button inert
			// when DisableAttachments hid it or five photos are attached.
			if (attachBtn.Visibility == ViewStates.Visible)
			{
				attachBtn.Click += OnAttachBtnClick;
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			propertyDropDown.PropertyChanged -= OnPropertyChanged;
			buildingDropDown.SelectionMade -= OnBuildingSelected;
			tenantDropDown.SelectionMade -= OnTenantSelected;
			floorDropDown.SelectionMade -= OnFloorSelected;
			assigneeTextView.Click -= OnAssigneeClick;
			FindViewById<TextView>(Resource.Id.Resettxt).Click -= OnCancelBtnClick;
			FindViewById<TextView>(Resource.Id.Createbtn).Click -= OnCreateBtnClick;
			if (attachBtn == null)
			{
				attachBtn = FindViewById<RelativeLayout>(Resource.Id.create_tropen_attach_rb);
			}

			if (attachBtn.Visibility == ViewStates.Visible)
			{
				attachBtn.Click -= OnAttachBtnClick;
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Cancelled results are ignored entirely, including the attach button refresh at the
			// end.
			if (resultCode == Result.Ok)
			{
				// Request code 1 is the picker started by OnAttachBtnClick; its ImagePath extra
				// holds the saved photo's file path.
				if (requestCode == 1)
				{
					string FilePath = data.GetStringExtra("ImagePath") ?? "";
					if (FilePath == "")
					{
						GlobalHelper.NotifyGeneralError(this, Mellatra.Core.AppGlobal.Resources.GetString("error_attach_image"));
						return;
					}

					// The thumbnail's Tag holds its slot index, which OnAttachImgClick reads back.
					// For example, with two photos stored, GetFileAttachmentNumbers returns 2, so
					// the third thumbnail is tagged 2 and its path lands in fileAttachment[2].
					var imgAttachment = GetThumbImageViewInstance();

					if (fileAttachment == null)
					{
						imgAttachment.Tag = 0; // Set First Position of Attachment in Array
					}
					else
					{
						// Get the Total Number of FileAttachments -> In order to set the next position in array to store the attachment
						imgAttachment.Tag = GetFileAttachmentNumbers();
					}

					imgAttachment.Click += OnAttachImgClick;
					imgAttachment.Visibility = ViewStates.Visible;

					// The array is created only after the Tag is chosen, because
					// GetFileAttachmentNumbers needs a non-null array and the null case was
					// handled separately above.
					if (fileAttachment == null)
					{
						fileAttachment = getEmptyFileAttachmentArray();
					}

					// Nothing changes the array between the Tag assignment and here, so currPos
					// equals the Tag given to this thumbnail.
					int currPos = GetFileAttachmentNumbers();
					fileAttachment[currPos] = new FileAttachment();
					fileAttachment[currPos].FileName = FilePath;

					FindViewById(Resource.Id.attach_textview).Visibility = ViewStates.Gone;
					var attachment_static_view = FindViewById<LinearLayout>(Resource.Id.trw_wpr_attachment_static);

					// Decodes the photo sampled down to about 60dp, rotates it by the orientation
					// that ViewAttachedImage reads from the file, and shows the rotated bitmap in
					// the thumbnail strip.
					using (Bitmap oOptmizedPhoto = ViewAttachedImage.DecodeSampledBitmapFromResource(FilePath, GlobalHelper.DipToPixel(this, 60), GlobalHelper.DipToPixel(this, 60)))
					{
						Matrix matrix = new Matrix();
						matrix.PostRotate(ViewAttachedImage.GetCameraPhotoOrientation(FilePath));
						Bitmap rotatedBitmap = Bitmap.CreateBitmap(oOptmizedPhoto, 0, 0, oOptmizedPhoto.Width, oOptmizedPhoto.Height, matrix, true);

						imgAttachment.SetImageBitmap(rotatedBitmap);
						attachment_static_view.AddView(imgAttachment);
					}
				}
				else if (requestCode == 2)
				{
					// For Remove Attachment

					RemoveAttach(false);
				}

				// Runs after either request code, so the attach button reappears when there are
				// fewer than five photos and hides at five.
				ManageAttachBtnVisiblity();
			}
		}

		private ImageView GetThumbImageViewInstance()
		{
			// Image View for Attachment thumbnails
			var imgAttachment = new ImageView(this);
			var attachment_layout_params = new LinearLayout.LayoutParams(GlobalHelper.DipToPixel(this, 60), GlobalHelper.DipToPixel(this, 60));
			attachment_layout_params.SetMargins(GlobalHelper.DipToPixel(this, 2), GlobalHelper.DipToPixel(this, 2), GlobalHelper.DipToPixel(this, 2), GlobalHelper.DipToPixel(this, 2));
			imgAttachment.LayoutParameters = attachment_layout_params;
			imgAttachment.SetScaleType(ImageView.ScaleType.CenterCrop);
			return imgAttachment;
		}

		/// <summary>
		/// Returns the first null slot index, or the array length when every slot is filled. For
		/// example, {a, b, null, null, null} gives 2 and five filled slots give 5. The caller must
		/// ensure fileAttachment is not null.
		/// </summary>
		private int GetFileAttachmentNumbers()
		{
			// Need to get tmp number of non-null FileAttachment in the array
			for (int i = 0; i < fileAttachment.Length; i++)
			{
				if (fileAttachment[i] == null)
				{
					return i;
				}
			}
			return fileAttachment.Length;
		}

		/// <summary>
		/// A null array counts as zero photos. Once five photos are attached, the button is made
		/// Invisible, so it keeps its space in the layout.
		/// </summary>
		private void ManageAttachBtnVisiblity()
		{
			// Add attachment binding
			var AttachBtn = FindViewById<RelativeLayout>(Resource.Id.create_tropen_attach_rb);
			// If there is Already 5 Photos then hide the Attach Button
			if (fileAttachment == null || (fileAttachment != null && GetFileAttachmentNumbers() < 5))
			{
				AttachBtn.Visibility = ViewStates.Visible;
			}
			else
			{
				AttachBtn.Visibility = ViewStates.Invisible;
			}
		}

		/// <summary>
		/// Works on the fileAttachment field and returns a dense copy without null slots; for
		/// example, {a, null, b, null, null} becomes {a, b}. It returns null when the field is
		/// null.
		/// </summary>
		private FileAttachment[] RemoveNullElementsFromArray(FileAttachment[] attachments)
		{
			if (fileAttachment == null)
			{
				return null;
			}

			// Remove the FileAttachments Element which is Null from the Array - To avoid Null pointer Exception :)
			List<FileAttachment> fileAttachmentList = new List<FileAttachment>();
			for (int i = 0; i < fileAttachment.Length; i++)
			{
				if (fileAttachment[i] != null)
				{
					fileAttachmentList.Add(fileAttachment[i]);
				}
			}

			FileAttachment[] copyFileAttachment = new FileAttachment[fileAttachmentList.Count];
			for (int i = 0; i < copyFileAttachment.Length; i++)
			{
				copyFileAttachment[i] = fileAttachmentList.ElementAt(i);
			}
			return copyFileAttachment;
		}

		private FileAttachment[] getEmptyFileAttachmentArray()
		{
			// Five slots is the attachment limit that ManageAttachBtnVisiblity enforces.
			return new FileAttachment[] { null, null, null, null, null };
		}

		/// <summary>
		/// With isReset true, it drops every attachment and thumbnail without deleting files, which
		/// callers do beforehand. With isReset false, it drops the previewed slot, compacts the
		/// array and rebuilds all thumbnails.
		/// </summary>
		private void RemoveAttach(bool isReset)
		{
			var attachment_static_view = FindViewById<LinearLayout>(Resource.Id.trw_wpr_attachment_static);

			if (isReset)
			{
				// Reset = Clear All Attachment
				fileAttachment = null;
				attachment_static_view.RemoveAllViews();

				if (!inspDisableAttachments)
				{
					ManageAttachBtnVisiblity();

					if (attachBtn == null)
					{
						attachBtn = FindViewById<RelativeLayout>(Resource.Id.create_tropen_attach_rb);
					}
					// Removing the handler before adding it leaves exactly one attach handler,
					// even if OnResume had already wired one.
					attachBtn.Click -= OnAttachBtnClick;
					attachBtn.Click += OnAttachBtnClick;
				}
			}
			else
			{
				// The slot cleared next is previewedPos, which OnAttachImgClick set when the
				// preview opened.
				List<FileAttachment> copyFileAttachment = new List<FileAttachment>();
				// Remove a Single Attachment
				fileAttachment[previewedPos] = null;

				for (int i = 0; i < fileAttachment.Length; i++)
				{
					if (fileAttachment[i] != null)
					{
						copyFileAttachment.Add(fileAttachment[i]);
					}
				}

				fileAttachment = null;
				// Compaction example: removing slot 1 from {a, b, c, null, null} gives {a, c,
				// null, null, null}.
				fileAttachment = getEmptyFileAttachmentArray();

				for (int i = 0; i < copyFileAttachment.Count; i++)
				{
					fileAttachment[i] = copyFileAttachment.ElementAt(i);
				}
				copyFileAttachment = null;

				// Every thumbnail is rebuilt because Tags are slot indexes, and each photo after
				// the removed one has moved down a slot.
				attachment_static_view.RemoveAllViews();

				// Stopping at the first null is valid only because the array was just compacted.
				for (int i = 0; i < fileAttachment.Length; i++)
				{
					if (fileAttachment[i] == null)
					{
						break;
					}

					// Image View for Attachment thumbnails
					var imgAttachment = GetThumbImageViewInstance();
					imgAttachment.Tag = i;
					imgAttachment.Click += OnAttachImgClick;
					imgAttachment.Visibility = ViewStates.Visible;

					using (Bitmap oOptmizedPhoto = ViewAttachedImage.DecodeSampledBitmapFromResource(fileAttachment[i].FileName, GlobalHelper.DipToPixel(this, 60), GlobalHelper.DipToPixel(this, 60)))
					{
						Matrix matrix = new Matrix();
						matrix.PostRotate(ViewAttachedImage.GetCameraPhotoOrientation(fileAttachment[i].FileName));
						Bitmap rotatedBitmap = Bitmap.CreateBitmap(oOptmizedPhoto, 0, 0, oOptmizedPhoto.Width, oOptmizedPhoto.Height, matrix, true);

						imgAttachment.SetImageBitmap(rotatedBitmap);
						attachment_static_view.AddView(imgAttachment);
					}
				}
			}
		}

		private void OnAssigneeSelected(GenericListView x)
		{
			empData = x;
			assigneeTextView.Text = empData.Name;
		}

		private void OnAttachImgClick(object sender, EventArgs e)
		{
			var imgAttachment = sender as ImageView;

			// Tag is the boxed slot index assigned when the thumbnail was created.
			previewedPos = (int)imgAttachment.Tag;

			Intent intent = new Intent(this, typeof(ViewAttachedImage));
			intent.PutExtra("ImagePath", fileAttachment[(int)imgAttachment.Tag].FileName);
			// Show the Imageview Name
			intent.PutExtra("ImageName", fileAttachment[(int)imgAttachment.Tag].FileName); // ImageName is taken from the ImagePath always, So no need to set a ImageName Parameter :)
			intent.PutExtra("IsAttach", true);
			// Request code 2 sends the viewer's removal result to RemoveAttach(false) in
			// OnActivityResult.
			StartActivityForResult(intent, 2);
		}

		private void OnAttachBtnClick(object sender, EventArgs e)
		{
			Intent intent = new Intent(this, typeof(AttachImage));
			StartActivityForResult(intent, 1);
		}

		/// <summary>
		/// Opens a confirmation dialog before resetting the form. Fields supplied by an inspection
		/// task, such as the property, building and non-empty instructions, keep their values
		/// through the reset.
		/// </summary>
		private void OnCancelBtnClick(object sender, EventArgs e)
		{
			var alertDialog = new AlertDialog.Builder(this);

			alertDialog.SetCancelable(false);

			alertDialog.SetPositiveButton(Mellatra.Core.AppGlobal.Resources.GetString("button_reset"), (s, e1) => {

				if (inspTaskPropertyId <= 0)
				{
					propertyDropDown.SetSelection(0);
					assigneeLabel.Visibility = ViewStates.Gone;
					assigneeTextView.Visibility = ViewStates.Gone;
				}

				if (inspTaskBuildingId <= 0)
					ShowSpinnerWithLabel(buildingDropDown, buildingLabel, false);

				if (string.IsNullOrEmpty(inspTaskInstructions))
					instructionDropDown.ExitText = "";

				ShowSpinnerWithLabel(tenantDropDown, tenantLabel, false);
				ShowSpinnerWithLabel(contactDropDown, contactLabel, false);

				// Remove the Attachment from the app Storage When user Switches property, Building, Floor, Suite, Tenant, Contact, Request Type
				deleteImageFromAppStorage();

				RemoveAttach(true);
				// ResetAll then clears the remaining dependent spinners, the assignee and the
				// label error colours.
				ResetAll();
			});
			alertDialog.SetNegativeButton(Mellatra.Core.AppGlobal.Resources.GetString("button_cancel"), (s, e1) => { });

			alertDialog.SetMessage(Mellatra.Core.AppGlobal.Resources.GetString("are_you_sure"));
			alertDialog.Show();
		}

		public override void OnBackPressed()
		{
			// Remove the Attachment from the app Storage When user Goes Back
			deleteImageFromAppStorage();
			base.OnBackPressed();
		}

		/// <summary>
		/// Compacts the attachments, then deletes each stored file path from storage. File.Delete
		/// does nothing when a file no longer exists.
		/// </summary>
		private void deleteImageFromAppStorage()
		{
			fileAttachment = RemoveNullElementsFromArray(fileAttachment);

			if (fileAttachment != null && fileAttachment.Length >= 1)
			{
				for (int i = 0; i < fileAttachment.Length; i++)
				{
					File.Delete(fileAttachment[i].FileName);
				}
			}
		}

		private void OnCreateBtnClick(object sender, EventArgs e)
		{
			// Only real attachments are sent; empty slots are dropped, and the result is null when
			// no photo was ever attached.
			var createAttachments = RemoveNullElementsFromArray(fileAttachment);

			string messageForUser = "";
			var model = new Mellatra.Employees.Api.Client.v2Models.Tr.Args.WoCreateArgs();
			ResetErrorText();

			model.Instructions = instructionDropDown.ExitText;
			if (inspTaskId > 0)
				model.InspectionTaskId = inspTaskId;

			// A missing property or building is only recorded in messageForUser and marked red.
			// The request is still sent, and this text is shown only if the save comes back
			// invalid.
			if (propertyDropDown.SelectedProperty.ID <= 0)
			{
				SetError(propertyLabel);
				messageForUser += Mellatra.Core.AppGlobal.Resources.GetString("Property_is_required") + System.Environment.NewLine;
			}

			if (buildingDropDown.Count > 0 && buildingDropDown.SelectedItemId > 0)
			{
				// AreaId starts as the building's default area. A selected floor and then a
				// selected suite overwrite it below, so the deepest chosen level wins; for
				// example, with a building and a suite chosen, the suite's id is sent.
				model.AreaId = Areas.GetDefaultAreaIdByBuilding((int)buildingDropDown.SelectedItemId);
			}
			else if (buildingDropDown.Visibility == ViewStates.Visible)
			{
				SetError(buildingLabel);
				messageForUser += Mellatra.Core.AppGlobal.Resources.GetString("Building_is_required") + System.Environment.NewLine;
			}

			if (requestTypeDropDown.Count > 0 && requestTypeDropDown.SelectedItemId > -1)
			{
				model.RequestTypeId = (int)requestTypeDropDown.SelectedItemId;
			}
			else
			{
				// -1 is sent when no request type can be read from the spinner.
				model.RequestTypeId = -1;
			}

			// Client
			if (floorDropDown.Count > 0 && floorDropDown.SelectedItemId > 0)
			{
				model.AreaId = (int)floorDropDown.SelectedItemId;
			}

			if (suiteDropDown.Count > 0 && suiteDropDown.SelectedItemId > 0)
			{
				model.AreaId = (int)suiteDropDown.SelectedItemId;
			}
			if (tenantDropDown.Count > 0 && tenantDropDown.SelectedItemId > 0)
			{
				model.TenantId = (int)tenantDropDown.SelectedItemId;
			}
			if (contactDropDown.Count > 0 && contactDropDown.SelectedItemId > 0)
			{
				model.ContactId = (int)contactDropDown.SelectedItemId;
			}

			// Employee
			if (empData != null)
			{
				model.EmployeeAssignedId = empData.ID;
			}

			// databinding
			this.DataBindAsync(Mellatra.Core.Data.TrWorkOrders.Create(model, createAttachments), saved => {
				if (saved.IsValid)
				{
					// On success, the photo files are deleted, the form is cleared and this screen
					// finishes before the follow-up screen starts.
					deleteImageFromAppStorage();
					ResetAll();
					Finish();

					var trackString = "TR Event";
					var actionString = "TR Create";

					// Work orders tied to an inspection task go to CreateInspectionConfirmation,
					// with ReturnActivityType naming the list to reopen. Other work orders go to
					// the CreateDone screen for the maintenance module.
					if (inspTaskId > 0)
					{
						trackString = fromInspectionTaskDetail ? "PI Event" : "Requires Correction Event";
						actionString = fromInspectionTaskDetail ? "PI Create work Order" : "Requires Correction Create Work Order";
						var inspections = new Intent(this, typeof(CreateInspectionConfirmation));
						Type activityToLoad = fromInspectionTaskDetail ? typeof(MyWorksInspectionTaskList) : typeof(PendingRequiresCorrectionTask);
						inspections.PutExtra("ReturnActivityType", activityToLoad.ToString());
						StartActivity(inspections);
					}
					else
					{
						StartActivity(CreateDone.CreateWoDoneIntent(this, Module.Maintenance));
					}
					// Records the chosen event and action names together with the current online
					// state.
					AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("UA-00000000-0", 10).TrackEvent(trackString, actionString, Mellatra.Core.AppGlobal.IsOnline());
				}
				else
				{
					// Maps server error keys onto the matching fields. EmployeeID and BuildingID
					// are flagged only while that field is shown, and unlisted keys add no text.
					foreach (var error in saved.Errors)
					{
						if (error.Key == "PropertyID")
						{
							SetError(propertyLabel);
							messageForUser += error.Value + System.Environment.NewLine;
						}
						if (error.Key == "RequestTypeID")
						{
							SetError(requestTypeLabel);
							messageForUser += error.Value + System.Environment.NewLine;
						}
						if (error.Key == "Instructions")
						{
							instructionDropDown.ErrorMode = true;
							messageForUser += error.Value + System.Environment.NewLine;
						}
						if (error.Key == "EmployeeID" && assigneeTextView.Visibility == ViewStates.Visible)
						{
							SetError(assigneeLabel);
							messageForUser += error.Value + System.Environment.NewLine;
						}
						if (error.Key == "BuildingID" && buildingDropDown.Visibility == ViewStates.Visible)
						{
							SetError(buildingLabel);
							messageForUser += error.Value + System.Environment.NewLine;
						}
						if (error.Key == "Online")
						{
							messageForUser += error.Value + System.Environment.NewLine;
						}
					}

					// Display Error Messages
					if (messageForUser != "")
					{
						GlobalHelper.NotifyGeneralError(this, messageForUser);
						return;
					}

					GlobalHelper.NotifyGeneralError(this, saved);
				}
			}, showLoading: true
			);
		}

		/// <summary>
		/// Clears dependent choices and error colours after a reset or a property change. Spinners
		/// fed by an inspection task keep their task values instead of being cleared.
		/// </summary>
		private void ResetAll()
		{
			ShowSpinnerWithLabel(suiteDropDown, suiteLabel, false);
			ShowSpinnerWithLabel(tenantDropDown, tenantLabel, false);
			ShowSpinnerWithLabel(contactDropDown, contactLabel, false);

			assigneeTextView.Text = string.Empty;

			// Without a task property, request types fall back to the blank-only list. With one,
			// the list stays loaded and returns to its first, blank entry.
			if (inspTaskPropertyId <= 0)
				requestTypeDropDown.Adapter = GetAdapter(new List<GenericListView>() { blankData });
			else
				requestTypeDropDown.SetSelection(0);

			if (inspTaskBuildingId <= 0)
			{
				ShowSpinnerWithLabel(buildingDropDown, buildingLabel, false);
				ClearAdapter(buildingDropDown);
			}

			// With a task area, the floor is reselected by id rather than cleared, so the task's
			// location survives the reset.
			if (inspTaskAreaId <= 0)
			{
				ShowSpinnerWithLabel(floorDropDown, floorLabel, false);
				ClearAdapter(floorDropDown);
			}
			else
				floorDropDown.SetSelection(floorDropDown.GetPositionById(inspTaskAreaId));

			ResetErrorText();
			ClearAdapter(suiteDropDown);
			ClearAdapter(tenantDropDown);
			ClearAdapter(contactDropDown);

			// Clearing empData means the next create sends no assignee.
			empData = null;
		}

		private void ResetErrorText()
		{
			ResetDefaultMode(propertyLabel);
			ResetDefaultMode(buildingLabel);
			ResetDefaultMode(tenantLabel);
			ResetDefaultMode(contactLabel);
			ResetDefaultMode(floorLabel);
			ResetDefaultMode(suiteLabel);
			ResetDefaultMode(assigneeLabel);
			ResetDefaultMode(requestTypeLabel);
			instructionDropDown.ErrorMode = false;
		}

		/// <summary>
		/// Empties the spinner's list in place through the non-generic ArrayAdapter and leaves a
		/// spinner without an adapter untouched.
		/// </summary>
		private void ClearAdapter(Spinner a)
		{
			if (a.Adapter != null)
			{
				((ArrayAdapter) a.Adapter).Clear();
				((ArrayAdapter) a.Adapter).NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Makes one async request for the selected property's request types, buildings and
		/// tenants. Tenants are skipped for inspection tasks, so the tenant and contact spinners
		/// stay hidden.
		/// </summary>
		private void UpdateRequestTypeBuildingTenantSpinners()
		{
			this.DataBindAsync(TrWorkOrders.GetBuildingRequestTypesTenantsForProperty(propertyDropDown.SelectedProperty.ID), x => {
				UpdateRequestTypeSpinner(x.RequestTypes.ToList());
				UpdateBuildingData(x.Buildings.ToList());
				if (inspTaskPropertyId <= 0)
				{
					UpdateTenantData(x.Tenants.ToList());
				}
			});
		}

		/// <summary>
		/// A non-empty result gets the blank entry on top, but only while a property is still
		/// selected when the result arrives. An empty result replaces any existing items with the
		/// blank-only list.
		/// </summary>
		private void UpdateRequestTypeSpinner(List<GenericListView> request)
		{
			if (request.Count > 0)
			{
				if (propertyDropDown.SelectedProperty.ID > 0)
				{
					request.Insert(0, blankData);
					var adapter = GetAdapter(request);
					requestTypeDropDown.Adapter = adapter;
					adapter.NotifyDataSetChanged();
				}
			}
			else if (requestTypeDropDown.Count > 0)
			{
				((ArrayAdapter) requestTypeDropDown.Adapter).Clear();
				requestTypeDropDown.Adapter = GetAdapter(new List<GenericListView> { blankData });
				((ArrayAdapter) requestTypeDropDown.Adapter).NotifyDataSetChanged();
			}
		}

		private void UpdateTenantData(List<GenericListView> tenants)
		{
			if (tenants.Count > 0)
			{
				if (propertyDropDown.SelectedProperty.ID > 0)
				{
					// A blank tenant with ID 0 heads the list so no tenant is preselected.
					// OnCreateBtnClick ignores IDs of 0, and UpdateContactData shows no contacts
					// for it.
					tenants.Insert(0, new GenericListView { ID = 0, Name = string.Empty });
				}

				var adapter = GetAdapter(tenants);
				tenantDropDown.Adapter = adapter;
				adapter.NotifyDataSetChanged();

				tenantDropDown.Visibility = ViewStates.Visible;
				tenantLabel.Visibility = ViewStates.Visible;
			}
			else
			{
				// With no tenants, contacts are cleared and hidden as well, since contacts are
				// only loaded for a chosen tenant.
				if (tenantDropDown.Count > 0)
				{
					((ArrayAdapter) tenantDropDown.Adapter).Clear();
					((ArrayAdapter) tenantDropDown.Adapter).NotifyDataSetChanged();
				}

				if (contactDropDown.Count > 0)
				{
					((ArrayAdapter) contactDropDown.Adapter).Clear();
					((ArrayAdapter) contactDropDown.Adapter).NotifyDataSetChanged();
				}

				tenantDropDown.Visibility = ViewStates.Gone;
				tenantLabel.Visibility = ViewStates.Gone;
				contactDropDown.Visibility = ViewStates.Gone;
				contactLabel.Visibility = ViewStates.Gone;
			}
		}

		private void UpdateContactData()
		{
			// Loads contacts for the tenant selected at call time and fills the contact spinner
			// when the result arrives.
			this.DataBindAsync(Contacts.GetByTenant((int)tenantDropDown.SelectedItemId), x => {
				var contacts = x.ToList();
				if (contacts.Count > 0)
				{
					// Choosing the blank tenant (ID 0) empties the contact list instead of filling
					// it, though the spinner stays visible when the call returned contacts.
					if ((int)tenantDropDown.SelectedItemId > 0)
					{
						contacts.Insert(0, new GenericListView { ID = 0, Name = string.Empty });
						var adapter = GetAdapter(contacts);
						contactDropDown.Adapter = adapter;
					}
					else
					{
						((ArrayAdapter) contactDropDown.Adapter).Clear();
					}

					((ArrayAdapter) contactDropDown.Adapter).NotifyDataSetChanged();
					contactDropDown.Visibility = ViewStates.Visible;
					contactLabel.Visibility = ViewStates.Visible;
				}
				else
				{
					if (contactDropDown.Count > 0)
					{
						((ArrayAdapter) contactDropDown.Adapter).Clear();
						((ArrayAdapter) contactDropDown.Adapter).NotifyDataSetChanged();
					}
					contactDropDown.Visibility = ViewStates.Gone;
					contactLabel.Visibility = ViewStates.Gone;
				}
			});
		}

		private void UpdateBuildingData(List<GenericListView> buildings)
		{
			if (buildings.Count > 0)
			{
				buildingDropDown.Visibility = ViewStates.Visible;
				buildingLabel.Visibility = ViewStates.Visible;
				buildingDropDown.Adapter = GetAdapter(buildings);
				// The task's building is selected and locked, so the user cannot move the work
				// order to another building.
				if (inspTaskBuildingId > 0)
				{
					buildingDropDown.SetSelectionById(inspTaskBuildingId);
					buildingDropDown.Enabled = false;
					buildingDropDown.Clickable = false;
				}
			}
			else
			{
				ClearAdapter(buildingDropDown);
			}
			((ArrayAdapter) buildingDropDown.Adapter)?.NotifyDataSetChanged();
		}

		private void UpdateFloorData()
		{
			// Loads floors for the building selected at call time.
			int buildingID = (int)buildingDropDown.SelectedItemId;
			this.DataBindAsync(Areas.GetFloorList(buildingID, Module.Maintenance), x => {
				if (x.Any() == false)
				{
					floorDropDown.Visibility = ViewStates.Gone;
					return;
				}
				var adapter = GetAdapter(x.ToList());
				floorDropDown.Adapter = adapter;

				// The floor is locked only if selecting the task's area produced a name, meaning
				// that area is among this building's floors.
				if (inspTaskAreaId > 0)
				{
					floorDropDown.SetSelectionById(inspTaskAreaId);
					if (!string.IsNullOrEmpty(floorDropDown.SelectedItemName))
					{
						floorDropDown.Enabled = false;
						floorDropDown.Clickable = false;
					}
				}

				adapter.NotifyDataSetChanged();

				// With a single floor, the spinner and label are hidden but the adapter keeps that
				// floor selected. Its id therefore still becomes AreaId when it is above 0.
				if (x.Count() < 2)
				{
					floorDropDown.Visibility = ViewStates.Gone;
					floorLabel.Visibility = ViewStates.Gone;
				}
				else
				{
					floorDropDown.Visibility = ViewStates.Visible;
					floorLabel.Visibility = ViewStates.Visible;
				}
			});
		}

		private void UpdateSuiteData()
		{
			int buildingID = (int)buildingDropDown.SelectedItemId;
			// The selected floor is passed to the suite lookup as the item's string form, not as
			// its id.
			string floor = floorDropDown.SelectedItem.ToString();
			
			this.DataBindAsync(Areas.GetSuiteList(buildingID, floor, Module.Maintenance), x => {
				if (x.Any() == false)
				{
					suiteDropDown.Visibility = ViewStates.Gone;
					return;
				}
				var adapter = GetAdapter(x.ToList());
				suiteDropDown.Adapter = adapter;
				adapter.NotifyDataSetChanged();

				// As with floors, a single suite stays selected while hidden, so its id can still
				// override AreaId.
				if (x.Count() < 2)
				{
					suiteDropDown.Visibility = ViewStates.Gone;
					suiteLabel.Visibility = ViewStates.Gone;
				}
				else
				{
					suiteDropDown.Visibility = ViewStates.Visible;
					suiteLabel.Visibility = ViewStates.Visible;
				}
			});
		}

		private void SetError(TextView textView)
		{
			// Red marks a field in error; ResetErrorText sets every label back to black before
			// each create attempt.
			textView.SetTextColor(global::Android.Graphics.Color.Red);
		}

		private void ResetDefaultMode(TextView textView)
		{
			textView.SetTextColor(global::Android.Graphics.Color.Black);
		}

		/// <summary>
		/// Builds a spinner adapter over the given list, using the platform's simple spinner
		/// layouts for the closed item and the drop-down rows.
		/// </summary>
		private ArrayAdapter<GenericListView> GetAdapter(List<GenericListView> request)
		{
			const int ListItem = global::Android.Resource.Layout.SimpleSpinnerItem;
			const int DropDownItem = global::Android.Resource.Layout.SimpleSpinnerDropDownItem;
			var listing = new ArrayAdapter<GenericListView>(this, ListItem, request);
			listing.SetDropDownViewResource(DropDownItem);
			return listing;
		}

		private void PropertyLoaded()
		{
			// Shows the assignee picker only once a property exists, because the assignee dialog
			// is scoped to that property.
			assigneeLabel.Visibility = ViewStates.Visible;
			assigneeTextView.Visibility = ViewStates.Visible;
			UpdateRequestTypeBuildingTenantSpinners();
		}

		#region Drowpdown setup

		private void SetupTenantTextDropBox()
		{
			tenantDropDown = FindViewById<ASpinner>(Resource.Id.tenant_spinner);
			tenantLabel = FindViewById<TextView>(Resource.Id.tenant_label);
			tenantLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("Tenant").ToUpper();
			tenantDropDown.Visibility = ViewStates.Gone;
			tenantLabel.Visibility = ViewStates.Gone;
		}

		private void SetupContactTextDropBox()
		{
			contactDropDown = FindViewById<ASpinner>(Resource.Id.contact_spinner);
			contactLabel = FindViewById<TextView>(Resource.Id.contact_label);
			contactLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("Contact").ToUpper();
			contactDropDown.Visibility = ViewStates.Gone;
			contactLabel.Visibility = ViewStates.Gone;
		}

		private void SetupPropertyTextDropBox()
		{
			propertyDropDown = FindViewById<PropertyPicker>(Resource.Id.tr_ca_pp_property);
			propertyLabel = FindViewById<TextView>(Resource.Id.tr_ca_tve_property);
			propertyLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("Property").ToUpper();
		}

		private void SetupPropertySpinner()
		{
			if (inspTaskPropertyId > 0)
			{
				propertyDropDown.Enabled = false;
				propertyDropDown.Clickable = false;
			}
			// The callback runs once properties have loaded. A task property that was not found
			// (ID 0) shows an error and finishes the screen; otherwise the dependent lists load if
			// a property is selected.
			propertyDropDown.DataBind(Module.Maintenance, false, () => {
				if (propertyDropDown.SelectedProperty.ID == 0 && inspTaskPropertyId > 0)
				{
					UiHelper.NotifyError(this, Mellatra.Core.AppGlobal.Resources.GetString("TaskInvalidPropertyErrorMsg"), () => Finish());
				}
				else
				{
					if (propertyDropDown.SelectedProperty.ID > 0)
					{
						PropertyLoaded();
					}
				}
			});
		}

		private void SetupRequestTypeTextDropBox()
		{
			requestTypeDropDown = FindViewById<ASpinner>(Resource.Id.request_spinner);
			requestTypeLabel = FindViewById<TextView>(Resource.Id.tr_request_label);
			requestTypeLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("Request_Type").ToUpper();
			// Starting with the blank-only list means the request type spinner's Count is above 0
			// before any property loads.
			requestTypeDropDown.Adapter = GetAdapter(new List<GenericListView> { blankData });
		}

		private void SetupBuildingTextDropBox()
		{
			buildingDropDown = FindViewById<ASpinner>(Resource.Id.building_spinner);
			buildingLabel = FindViewById<TextView>(Resource.Id.building_label);
			buildingLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("BUILDING").ToUpper();
			buildingDropDown.Visibility = ViewStates.Gone;
			buildingLabel.Visibility = ViewStates.Gone;
		}

		private void SetupFloorTextDropBox()
		{
			floorDropDown = FindViewById<ASpinner>(Resource.Id.floor_spinner);
			floorLabel = FindViewById<TextView>(Resource.Id.floor_label);
			floorLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("FLOOR").ToUpper();
			floorDropDown.Visibility = ViewStates.Gone;
			floorLabel.Visibility = ViewStates.Gone;
		}

		private void SetupSuiteTextDropBox()
		{
			suiteDropDown = FindViewById<ASpinner>(Resource.Id.suite_spinner);
			suiteLabel = FindViewById<TextView>(Resource.Id.suite_label);
			suiteLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("Suite").ToUpper();
			suiteDropDown.Visibility = ViewStates.Gone;
			suiteLabel.Visibility = ViewStates.Gone;
		}

		private void SetupAssigneeTextDropBox()
		{
			assigneeTextView = FindViewById<TextView>(Resource.Id.trw_wredc_wpr_assignee_tv);
			assigneeLabel = FindViewById<TextView>(Resource.Id.assignee_label);
			assigneeLabel.Text = Mellatra.Core.AppGlobal.Resources.GetString("assignee_title");
			assigneeTextView.Visibility = ViewStates.Gone;
			assigneeLabel.Visibility = ViewStates.Gone;
		}

		private void SetupInstructionsTextDropBox(string instructions)
		{
			instructionDropDown = FindViewById<TextDropBox>(Resource.Id.tr_ca_tdb_instructions);
			instructionDropDown.ShowBoxText = false;
			instructionDropDown.ShowDropImage = false;
			instructionDropDown.ShowBoxTitle = true;
			instructionDropDown.ShowExitText = true;
			instructionDropDown.BoxTitle = Mellatra.Core.AppGlobal.Resources.GetString("Instructions").ToUpper();
			instructionDropDown.ExitTextContentDescription = "instructionInput";
			// Pre-filled with the task's instructions; a reset keeps them when they are non-empty.
			instructionDropDown.ExitText = instructions;
		}

		private void ShowSpinnerWithLabel(ASpinner spinner, TextView label, bool show = true)
		{
			// Label and spinner always change visibility together, and passing false hides both.
			label.Visibility = show.ToVisibility();
			spinner.Visibility = show.ToVisibility();
		}

		#endregion Drowpdown setup

		#region event handlers

		private void OnAssigneeClick(object sender, EventArgs eventArgs)
		{
			// The assignee dialog lists choices for the current property and returns the chosen
			// employee through OnAssigneeSelected.
			new AssigneeView(this, propertyDropDown.SelectedProperty.ID, OnAssigneeSelected, Module.Maintenance).Show();
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// An ID of 0 means no property is selected, so the dependent spinners, the assignee
			// and any loaded request types are hidden or emptied.
			if (propertyDropDown.SelectedProperty.ID == 0)
			{
				ShowSpinnerWithLabel(buildingDropDown, buildingLabel, false);
				ShowSpinnerWithLabel(tenantDropDown, tenantLabel, false);
				ShowSpinnerWithLabel(contactDropDown, contactLabel, false);
				assigneeTextView.Visibility = ViewStates.Gone;
				assigneeLabel.Visibility = ViewStates.Gone;
				if (requestTypeDropDown.Count > 0)
				{
					((ArrayAdapter) requestTypeDropDown.Adapter).Clear();
				}
			}
			else
				PropertyLoaded();
			// ResetAll runs in both branches, clearing the previous property's dependent choices
			// and error colours.
			ResetAll();
		}

		private void OnBuildingSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
		{
			// Each building selection reloads floors, which in turn drive the suite reload in
			// OnFloorSelected.
			UpdateFloorData();
		}

		private void OnFloorSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
		{
			UpdateSuiteData();
		}

		private void OnTenantSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
		{
			// Each tenant selection reloads its contacts; the blank tenant empties the contact
			// list.
			UpdateContactData();
		}

		#endregion event handlers
	}
}
