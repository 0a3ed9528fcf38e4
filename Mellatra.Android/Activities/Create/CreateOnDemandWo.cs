/*
 * Hosts the Android screen where a user fills in and submits a new preventive-maintenance work
 * order, optionally pre-filled from an equipment record passed as JSON in the launching intent.
 * Choosing a property reveals and loads its buildings, choosing a building loads its equipment,
 * and looking up the chosen assignee decides whether immediate dispatch is offered; each list is
 * filled asynchronously through UiHelper.DataBindAsync. Up to five photo attachments come back
 * from child activities and are tracked in a five-slot array whose filled slots stay packed at the
 * front. Event handlers are attached in OnResume and detached in OnPause, and OnCreateWo gathers
 * every field through SaveToObject, sends it with the attachments, and then either finishes or
 * marks the fields named in the returned errors.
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
using AS.Google.Analytics.Droid;
using Mellatra.Android.Activities.AssetTag;
using Mellatra.Android.Activities.Controller;
using Mellatra.Android.Controls;
using Mellatra.Core;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;

namespace Mellatra.Android.Activities.Create
{
    /// <summary>
    /// Locked to portrait, with orientation and screen-size changes declared as handled by the
    /// activity, so the in-memory form state (attachments, loaded lists, selections) is not rebuilt
    /// by a configuration change.
    /// </summary>
    [Activity(Label = "CreatePMWorkOrder", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.AdjustResize)]
    public class CreateOnDemandWo : ScreenBase
    {
        /// <summary>
        /// Shared placeholder with ID 0 placed at position 0 of the trade and equipment lists, so a
        /// selection at position 0 reads as "nothing chosen" and SaveToObject leaves that ID unset.
        /// </summary>
        private GenericListView blankData = new GenericListView { ID = 0, Name = string.Empty };
        private TextDropBox titleEditText, instructionEditText, assigneeDropDown, priorityDropDown, EstimatedTimeButton;
        private PropertyPicker propertyDropDown;
        private ASpinner tradeDropDown, buildingDropDown, equipmentDropDown;
        private TextView DueDateButton, EquipmentInfo, ImmediateDispatchText, AssigneeDispatchInfo;
        private CheckBox ImmediateDispatch;
        private DateTime DueDateTime;
        private GenericListView empData;
        private TimePickerDialog estimatedTime;
        private TextView propertyLabel, buildingLabel, tradeLabel, equipmentLabel;
        /// <summary>
        /// Values shown by the hidden priority spinner; the spinner position indexes this array, so
        /// position 0 means priority 1 and position 4 means priority 5.
        /// </summary>
        private readonly int[] PRIORITY = new[] { 1, 2, 3, 4, 5 };
        /// <summary>
        /// Null until the first photo arrives, then five slots whose filled entries are kept
        /// contiguous from index 0, so the first null slot also gives the number of attachments.
        /// </summary>
        private FileAttachment[] fileAttachment;
        /// <summary>
        /// Slot index of the thumbnail last opened for preview; RemoveAttach(false) clears that
        /// slot, and it stays -1 until a thumbnail is tapped.
        /// </summary>
        private int previewedPos = -1;
        /// <summary>
        /// Warranty expiry dates not later than this value are treated as unset and left out of the
        /// equipment summary.
        /// </summary>
        private readonly DateTime DEFAULT_DATE_TIME = new DateTime(1900, 1, 1);
        private const int DUE_DATE_PICKER_DIALOG_ID = 0;
        /// <summary>
        /// Equipment passed in from the equipment detail screen; when set, its property, building
        /// and equipment IDs drive the initial selections as each list finishes loading, and it
        /// selects the done-screen variant after saving.
        /// </summary>
        private Equipment mEquipment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CreateOnDemandWoLayout);

            // Must run before the lists load so the equipment's IDs are already known when the
            // asynchronous property, building and equipment callbacks choose their initial
            // selections.
            checkRedirectionFromEquipmentDetail();

            // Each Setup call binds a layout view to its field and configures it; the spinner
            // loaders, OnResume and the reset logic dereference these fields, so they have to run
            // first.
            SetupTitleTextDropBox();
            SetupTradeTextDropBox();
            SetupPriorityTextDropBox();
            SetupPropertyTextDropBox();
            SetupBuildingTextDropBox();
            SetupAssigneeTextDropBox();
            SetupEquipmentextDropBox();
            SetupEstimatedTimeTextDropBox();
            SetupInstructionsTextDropBox();

            // The due date starts as today and afterwards changes only through the date picker
            // dialog or a reset.
            DueDateTime = DateTime.Now;
            DueDateButton = FindViewById<TextView>(Resource.Id.wo_create_date_textview); 
            DueDateButton.Text = DueDateTime.Date.ToString(AppGlobal.Resources.GetString("Local_Date_Format", new object[] { }));
            // The managed-dialog API sends this id to OnCreateDialog the first time and to
            // OnPrepareDialog before every display.
            DueDateButton.Click += (a, b) => ShowDialog(DUE_DATE_PICKER_DIALOG_ID);

            estimatedTime = new TimePickerDialog(this, true);
            // The picker's saved value is echoed into the estimated time box as text; SaveToObject
            // reads minutes from the picker's result, not from this text.
            estimatedTime.SetOnSave(x => { EstimatedTimeButton.BoxText = x.ToString(); });

            EquipmentInfo = FindViewById<TextView>(Resource.Id.wo_create_equipmentinfo);
            AssigneeDispatchInfo = FindViewById<TextView>(Resource.Id.wo_create_assignee_dispatch_info);
            ImmediateDispatch = FindViewById<CheckBox>(Resource.Id.wo_create_immediatedispatch);
            ImmediateDispatchText = FindViewById<TextView>(Resource.Id.wo_create_immediatedispatch_textview);
            ImmediateDispatchText.Text = AppGlobal.Resources.GetString("DispatchImmediately", new object[] { });

            FindViewById<TextView>(Resource.Id.attachBtnTitle).Text = AppGlobal.Resources.GetString("attachPhoto", new object[] { }).ToUpper();
            FindViewById<TextView>(Resource.Id.wo_create_reset_textview).Text = AppGlobal.Resources.GetString("button_reset", new object[] { });
            FindViewById<TextView>(Resource.Id.wo_create_create_textview).Text = AppGlobal.Resources.GetString("Create", new object[] { });
            FindViewById<TextView>(Resource.Id.wo_create_date_title_textview).Text = AppGlobal.Resources.GetString("DueDate", new object[] { }).ToUpper();
            FindViewById(Resource.Id.errorLayout).Visibility = ViewStates.Invisible;
            // Without a connection only a notice is shown; confirming it closes this activity and
            // opens Home, and the early return skips loading properties and trades, which come
            // from the server.
            if (!AppGlobal.IsOnline())
            {
                UiHelper.Ok(this, AppGlobal.Resources.GetString("no_internet_create_warning", new object[] { }), () =>
                {
                    Finish();
                    StartActivity(typeof(Home));
                });
                return;
            }
            // Property and trade lists load asynchronously; buildings and equipment follow only
            // after a property with a positive ID is selected.
            SetupPropertySpinner();
            SetupTradeSpinner();
        }

        private void checkRedirectionFromEquipmentDetail()
        {
            // Non-null only when opened from the equipment detail screen; the JSON string is
            // deserialized into the Equipment used to preselect property, building and equipment.
            var data = Intent.GetStringExtra(EquipmentDetailActivity.INTENT_KEY_EQUIP_DETAIL_CREATE_WO);
            if(data != null)
            {
                mEquipment = JsonConvert.DeserializeObject<Equipment>(data);
            }
        }

        protected override void OnResume()
        {
            ScreenName = "PM Create";
            base.OnResume();
            SetHeaderBackgroundColor(Resource.Color.pm_header_color, null);
            SetHeaderTitle(AppGlobal.Resources.GetString("CREATE_WORK_ORDER", new object[] { }));
            // Handlers are attached here and removed in OnPause with the same method groups, so
            // repeated pause and resume cycles do not stack duplicate subscriptions.
            if (priorityDropDown != null)
            {
                priorityDropDown.Click += OnPriorityClick;
            }
            if (priorityDropDown.Spinner != null)
            {
                priorityDropDown.Spinner.ItemSelected += OnPrioritySelected;
            }
            propertyDropDown.PropertyChanged += OnPropertyChanged;
            buildingDropDown.ItemSelected += OnBuildingSelected;
            equipmentDropDown.ItemSelected += OnEquipmentSelected;
            FindViewById<TextView>(Resource.Id.wo_create_create_textview).Click += OnCreateWo;
            FindViewById<TextView>(Resource.Id.wo_create_reset_textview).Click += OnReset;
            // The attach button's click is wired only while it is visible;
            // ManageAttachBtnVisiblity hides it once five photos are attached.
            var attachBtn = FindViewById<RelativeLayout>(Resource.Id.attachBtn);
            if (attachBtn.Visibility == ViewStates.Visible)
            {
                attachBtn.Click += OnAttachBtnClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (priorityDropDown != null)
            {
                priorityDropDown.Click -= OnPriorityClick;
            }

            if (priorityDropDown.Spinner != null)
            {
                priorityDropDown.Spinner.ItemSelected -= OnPrioritySelected;
            }
            propertyDropDown.PropertyChanged -= OnPropertyChanged;
            buildingDropDown.ItemSelected -= OnBuildingSelected;
            equipmentDropDown.ItemSelected -= OnEquipmentSelected;
            FindViewById<TextView>(Resource.Id.wo_create_create_textview).Click -= OnCreateWo;
            FindViewById<TextView>(Resource.Id.wo_create_reset_textview).Click -= OnReset;
            var attachBtn = FindViewById<RelativeLayout>(Resource.Id.attachBtn);
            if (attachBtn.Visibility == ViewStates.Visible)
            {
                attachBtn.Click -= OnAttachBtnClick;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Snapshots the current form into a WorkOrderPm through SaveToObject and stores it in
            // the bundle under the "WorkOrder" key.
            var workOrderPm = SaveToObject();

            UiHelper.PutObject(outState, "WorkOrder", workOrderPm);
        }

        protected override Dialog OnCreateDialog(int id)
        {
            if (id == DUE_DATE_PICKER_DIALOG_ID)
            {
                // The date picker takes a zero-based month, hence the minus one; a March due date
                // is passed as month 2 with the year and day unchanged.
                return new DatePickerDialog(this, OnDueDateSet, DueDateTime.Year, DueDateTime.Month - 1, DueDateTime.Day);
            }
            return null;
        }

        /// <summary>
        /// Runs before every display of the cached dialog so it shows the current DueDateTime,
        /// including after a reset changed it.
        /// </summary>
        protected override void OnPrepareDialog(int id, Dialog dialog, Bundle args)
        {
            if (id == DUE_DATE_PICKER_DIALOG_ID)
            {
                (dialog as DatePickerDialog).UpdateDate(DueDateTime);
            }
        }

        protected override void OnNetworkStatusChange(object sender, NetworkStatusChangedEventArgs e)
        {
            base.OnNetworkStatusChange(sender, e);
            // On every network status change the same warning text used in OnCreate is handed to
            // UiHelper.NotifyOffline.
            UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("no_internet_create_warning", new object[] { }));
        }

        private void OnPriorityClick(object sender, EventArgs eventArgs)
        {
            // The priority box only forwards taps to the invisible spinner built in
            // SetupPrioritySpinner so that its dropdown opens.
            priorityDropDown.Spinner.PerformClick();
        }

        private void OnDueDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            DueDateTime = e.Date;
            DueDateButton.Text = DueDateTime.Date.ToString(AppGlobal.Resources.GetString("Local_Date_Format", new object[] { }));
        }

        private void OnAssigneeSelected(GenericListView x)
        {
            // empData is kept for SaveToObject, which sends its ID as the assigned employee.
            empData = x;
            assigneeDropDown.BoxText = empData.Name;
            // Employee details are fetched asynchronously to choose dispatch options. The checkbox
            // shows for pools and dispatchable employees, while the info text shows whenever the
            // employee is not dispatchable, which includes every pool because
            // EmployeeIsDispatchable rejects pools; a pool therefore shows both the checkbox and
            // the broadcast text.
            UiHelper.DataBindAsync(this, Data.Employees.GetByID(empData.ID), y => {
                ImmediateDispatch.Visibility = UiHelper.ToVisibility(y.IsPool || EmployeeIsDispatchable(y));
                ImmediateDispatchText.Visibility = UiHelper.ToVisibility(y.IsPool || EmployeeIsDispatchable(y));
                AssigneeDispatchInfo.Text = y.IsPool
                    ? AppGlobal.Resources.GetString("BroadcastAssigneeDispatchInfo", new object[] { })
                    : AppGlobal.Resources.GetString("AssigneeDispatchInfo", new object[] { });

                AssigneeDispatchInfo.Visibility = UiHelper.ToVisibility(!EmployeeIsDispatchable(y));
            });
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Dependent fields are hidden and cleared on every property change and shown again
            // only for a real property, one whose ID is above 0.
            ResetPropertyRelatedFields();
            if (propertyDropDown.SelectedProperty.ID > 0)
            {
                PropertyLoaded();
            }
        }

        private void OnBuildingSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            // Loads equipment for the selected building item and rebuilds the equipment spinner
            // with the blank entry first; an empty result leaves only the blank entry and hides
            // the equipment summary.
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.GetEquipments((int)buildingDropDown.SelectedItemId), x =>
            {
                equipmentDropDown.Visibility = ViewStates.Visible;
                equipmentLabel.Visibility = ViewStates.Visible;
                List<GenericListView> source;
                if (x.Any())
                {
                    source = x.ToList();
                    source.Insert(0, blankData);
                }
                else
                {
                    EquipmentInfo.Visibility = ViewStates.Gone;
                    source = new List<GenericListView> { blankData };
                }
                var adapter = GetAdapter(source);
                equipmentDropDown.Adapter = adapter;
                (equipmentDropDown.Adapter as ArrayAdapter).NotifyDataSetChanged();

                // When launched from equipment detail, the passed equipment is selected once its
                // list arrives; if its ID is not in the list, GetPositionById falls back to
                // position 0, the blank entry.
                if (mEquipment != null)
                {
                    if (mEquipment.ID > 0)
                    {
                        equipmentDropDown.SetSelection(GetPositionById(equipmentDropDown, mEquipment.ID));
                    }
                }
             });
        
        }

        private void OnEstimateTimeButtonClick(object sender, EventArgs eventArgs)
        {
            estimatedTime.Show();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Request code 1 comes from OnAttachBtnClick and carries a new photo path in
                // "ImagePath"; request code 2 comes from OnAttachImgClick, and an Ok result there
                // removes the previewed photo.
                if (requestCode == 1)
                {
                    var imgPath = data.GetStringExtra("ImagePath") ?? "";
                    // A missing or empty path is reported as an attach error and leaves the
                    // attachments unchanged; the return also skips the attach button refresh at
                    // the end.
                    if (imgPath == "")
                    {
                        GlobalHelper.NotifyGeneralError(this, AppGlobal.Resources.GetString("error_attach_image", new object[] { }), "", null);
                        return;
                    }
                    else
                    {
                        var img = GetThumbImageViewInstance();
                        // The thumbnail's Tag becomes the slot index it represents: with no array
                        // yet the first photo goes in slot 0, otherwise the first free slot, so
                        // with two photos stored the new tag is 2.
                        if (fileAttachment == null)
                        {
                            img.Tag = 0;
                        }
                        else
                        {
                            img.Tag = GetFileAttachmentNumbers();
                        }
                        img.Click += OnAttachImgClick;
                        img.Visibility = ViewStates.Visible;

                        // The array is created lazily on the first photo, so fileAttachment stays
                        // null until one is attached.
                        if (fileAttachment == null)
                        {
                            fileAttachment = getEmptyFileAttachmentArray();
                        }

                        // Computed after the lazy allocation and before filling the slot, so it
                        // gives the same index as the Tag chosen above.
                        var fileAttachIndex = GetFileAttachmentNumbers();
                        fileAttachment[fileAttachIndex] = new FileAttachment();
                        fileAttachment[fileAttachIndex].FileName = imgPath;

                        FindViewById(Resource.Id.attachBtnTitle).Visibility = ViewStates.Gone;

                        LinearLayout imgContainer = FindViewById<LinearLayout>(Resource.Id.linearAttachImg);

                        // Decodes a sample sized for a 60 dp thumbnail, then rotates it by the
                        // photo's recorded camera orientation so the thumbnail appears upright.
                        using (var rotatedBMO = ViewAttachedImage.DecodeSampledBitmapFromResource(imgPath, GlobalHelper.DipToPixel(this, 60), GlobalHelper.DipToPixel(this, 60)))
                        {
                            var matrix = new Matrix();
                            matrix.PostRotate(ViewAttachedImage.GetCameraPhotoOrientation((string)imgPath));
                            Bitmap rotatedBMP = Bitmap.CreateBitmap(rotatedBMO, 0, 0, rotatedBMO.Width, rotatedBMO.Height, matrix, true);

                            img.SetImageBitmap(rotatedBMP);
                            imgContainer.AddView(img);
                        }
                            
                        img.Dispose();
                    }
                }
                else if (requestCode == 2)
                {
                    RemoveAttach(false);
                }
                // Runs after both an added and a removed photo, so the attach button hides at five
                // attachments and reappears below five.
                ManageAttachBtnVisiblity();
            }
        }

        private ImageView GetThumbImageViewInstance()
        {
            // Builds a 60 by 60 dp thumbnail with 2 dp margins on every side, cropped to fill its
            // square.
            var imgView = new ImageView(this);
            var param = new LinearLayout.LayoutParams(GlobalHelper.DipToPixel(this, 60), GlobalHelper.DipToPixel(this, 60));
            param.SetMargins(GlobalHelper.DipToPixel(this, 2), GlobalHelper.DipToPixel(this, 2), GlobalHelper.DipToPixel(this, 2), GlobalHelper.DipToPixel(this, 2));
            imgView.LayoutParameters = param;
            imgView.SetScaleType(ImageView.ScaleType.CenterCrop);
            return imgView;
        }

        /// <summary>
        /// Returns the index of the first empty slot, which equals the attachment count because
        /// filled slots stay packed at the front; with all five filled it returns 5. fileAttachment
        /// must be non-null.
        /// </summary>
        private int GetFileAttachmentNumbers()
        {
            for (int count = 0; count < fileAttachment.Length; count++)
            {
                if (fileAttachment[count] == null)
                    return count;
            }

            return fileAttachment.Length;
        }

        private void ManageAttachBtnVisiblity()
        {
            RelativeLayout attachBtn = FindViewById<RelativeLayout>(Resource.Id.attachBtn);

            // Visible while no array exists or fewer than five slots are used; four photos give 4
            // and keep it visible, a fifth gives 5 and hides it.
            if (fileAttachment == null || (fileAttachment != null && GetFileAttachmentNumbers() < 5))
            {
                attachBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                attachBtn.Visibility = ViewStates.Gone;
            }
        }

        private FileAttachment[] RemoveNullElementsFromArray(FileAttachment[] attachments)
        {
            // Builds a new array holding only the non-null entries of the fileAttachment field, in
            // order; returns null when the field is null and an empty array when every slot is
            // empty.
            if (fileAttachment == null)
                return null;

            List<FileAttachment> tempFileAttachments = new List<FileAttachment>();
            for (int count = 0; count < fileAttachment.Length; count++)
            {
                if (fileAttachment[count] != null)
                    tempFileAttachments.Add(fileAttachment[count]);
            }

            FileAttachment[] returnFileAttachments = new FileAttachment[tempFileAttachments.Count];
            for (int count = 0; count < returnFileAttachments.Length; count++)
            {
                returnFileAttachments[count] = tempFileAttachments.ElementAt(count);
            }

            return returnFileAttachments;
        }

        private FileAttachment[] getEmptyFileAttachmentArray()
        {
            // Fixed capacity of five slots, the same limit ManageAttachBtnVisiblity enforces
            // through the attach button.
            return new FileAttachment[] { null, null, null, null, null };
        }

        /// <summary>
        /// With isReset every attachment and thumbnail is dropped; otherwise the previewed slot is
        /// removed, the rest are packed to the front, and all thumbnails are rebuilt so each Tag
        /// again equals its slot.
        /// </summary>
        private void RemoveAttach(bool isReset)
        {
            LinearLayout imgContainer = FindViewById<LinearLayout>(Resource.Id.linearAttachImg);

            if (isReset)
            {
                fileAttachment = null;
                imgContainer.RemoveAllViews();
                ManageAttachBtnVisiblity();
                // Removing before adding leaves a single click handler on the attach button even
                // if OnResume already subscribed it.
                FindViewById<RelativeLayout>(Resource.Id.attachBtn).Click -= OnAttachBtnClick;
                FindViewById<RelativeLayout>(Resource.Id.attachBtn).Click += OnAttachBtnClick;
            }
            else
            {
                List<FileAttachment> tempFileAttachments = new List<FileAttachment>();
                // Relies on previewedPos from OnAttachImgClick; slots [a, b, c] with b removed
                // become [a, c, null, null, null].
                fileAttachment[previewedPos] = null;
                for (int count = 0; count < fileAttachment.Length; count++)
                {
                    if (fileAttachment[count] != null)
                        tempFileAttachments.Add(fileAttachment[count]);
                }
                fileAttachment = null;
                fileAttachment = getEmptyFileAttachmentArray();
                for (int count = 0; count < tempFileAttachments.Count; count++)
                {
                    fileAttachment[count] = tempFileAttachments.ElementAt(count);
                }
                tempFileAttachments = null;

                imgContainer.RemoveAllViews();
                // The rebuild stops at the first null, which is enough because the slots were just
                // packed.
                for (int count = 0; count < fileAttachment.Length; count++)
                {
                    if (fileAttachment[count] == null)
                        break;

                    var img = GetThumbImageViewInstance();
                    img.Tag = count;
                    img.Click += OnAttachImgClick;
                    img.Visibility = ViewStates.Visible;

                    using (var rotatedBMO = ViewAttachedImage.DecodeSampledBitmapFromResource(fileAttachment[count].FileName, GlobalHelper.DipToPixel(this, 60), GlobalHelper.DipToPixel(this, 60)))
                    {
                        var matrix = new Matrix();
                        matrix.PostRotate(ViewAttachedImage.GetCameraPhotoOrientation(fileAttachment[count].FileName));
                        Bitmap rotatedBMP = Bitmap.CreateBitmap(rotatedBMO, 0, 0, rotatedBMO.Width, rotatedBMO.Height, matrix, true);

                        img.SetImageBitmap(rotatedBMP);
                        imgContainer.AddView(img);
                    }
                    img.Dispose();
                }
                
            }
        }

        public override void OnBackPressed()
        {
            // Deletes the captured image files before leaving, so abandoning the form does not
            // leave them in app storage.
            deleteImageFromAppStorage();
            base.OnBackPressed();
        }

        private void deleteImageFromAppStorage()
        {
            // The field is replaced by its compacted copy, so afterwards it holds only the
            // remaining attachments or null; the file named by each attachment is then deleted
            // from storage.
            fileAttachment = RemoveNullElementsFromArray(fileAttachment);
            if (fileAttachment != null && fileAttachment.Length >= 1)
            {
                for (int count = 0; count < fileAttachment.Length; count++)
                {
                    File.Delete(fileAttachment[count].FileName);
                }
            }
        }

        private void OnAttachBtnClick(object sender, EventArgs e)
        {
            Intent attachBtn = new Intent(this, typeof(AttachImage));
            // Request code 1 tells OnActivityResult that the result carries a new photo path.
            StartActivityForResult(attachBtn, 1);
        }

        private void OnAttachImgClick(object sender, EventArgs e)
        {
            var img = sender as ImageView;
            // The Tag set when the thumbnail was created is its slot index; it is remembered so a
            // removal result can clear that slot.
            previewedPos = (int)img.Tag;

            Intent viewAttachedImage = new Intent(this, typeof(ViewAttachedImage));
            viewAttachedImage.PutExtra("ImagePath", fileAttachment[(int)img.Tag].FileName);
            viewAttachedImage.PutExtra("ImageName", fileAttachment[(int)img.Tag].FileName);
            viewAttachedImage.PutExtra("IsAttach", true);

            // Opened with request code 2; an Ok result is treated in OnActivityResult as removal
            // of the previewed slot.
            StartActivityForResult(viewAttachedImage, 2);
        }

        private void OnAssigneeClick(object sender, EventArgs eventArgs)
        {
            // The assignee picker is scoped to the selected property and the PM module and reports
            // the choice to OnAssigneeSelected; the pool tab is enabled after showing.
            AssigneeView assigneeView = new AssigneeView(this, propertyDropDown.SelectedProperty.ID, OnAssigneeSelected, Core.Module.PM);
            assigneeView.Show();
            assigneeView.ShowPoolTab = true;
        }

        private void OnPrioritySelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            // The event's Id indexes PRIORITY; with the plain ArrayAdapter used here it equals the
            // position, so choosing the third row shows 3.
            priorityDropDown.BoxText = PRIORITY[itemSelectedEventArgs.Id].ToString();
        }

        private void OnEquipmentSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            // The summary always starts with the floor, adds the suite when non-blank and the
            // warranty expiry when later than DEFAULT_DATE_TIME; it is set visible only when the
            // selected item ID is above 0.
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.GetEquipmentById((int)equipmentDropDown.SelectedItemId), x =>
            {
                if (x != null)
                {
                    EquipmentInfo.Text = AppGlobal.Resources.GetString("FLOOR", new object[] { }).ToUpper() + ": " + x.Floor;
                    if (!string.IsNullOrWhiteSpace(x.Suite))
                    {
                        EquipmentInfo.Text += "\n" + AppGlobal.Resources.GetString("Suite", new object[] { }).ToUpper() + ": " + x.Suite;
                    }
                    if (x.DateWarrantyExpires > DEFAULT_DATE_TIME)
                    {
                        EquipmentInfo.Text += "\n" + AppGlobal.Resources.GetString("WARRANTY_EXPIRY", new object[] { }) + ": " + x.DateWarrantyExpires.ToString(AppGlobal.Resources.GetString("Local_Date_Format", new object[] { }));
                    }
                    if (equipmentDropDown.SelectedItemId > 0)
                    {
                        EquipmentInfo.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        private void OnReset(object sender, EventArgs eventArgs)
        {
            // After confirmation the image files are deleted before RemoveAttach drops their
            // references, and ResetAll then hides and clears the property-dependent fields.
            UiHelper.Confirm(this, AppGlobal.Resources.GetString("Are_you_sure_you_want_to_reset", new object[] { }), () =>
            {
                deleteImageFromAppStorage();
                titleEditText.ExitText = ("");
                tradeDropDown.SetSelection(0);
                priorityDropDown.Spinner.SetSelection(0);
                propertyDropDown.SetSelection(0);
                DueDateTime = DateTime.Now;
                DueDateButton.Text = DueDateTime.Date.ToString(AppGlobal.Resources.GetString("Local_Date_Format", new object[] { }));
                instructionEditText.ExitText = ("");
                ResetErrorStatus();
                RemoveAttach(true);
                ResetAll();
            });

        }

        private void OnCreateWo(object sender, EventArgs eventArgs)
        {
            var errorText = "";

            // Compacted before sending so only real attachments go to the server, or null when no
            // photo was taken.
            var attachments = RemoveNullElementsFromArray(fileAttachment);

            // Clears error marks from a previous attempt before the new result marks any.
            ResetErrorStatus();
            var workOrderPm = SaveToObject();
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.Create(workOrderPm, attachments), saved =>
            {
                // On success the local image files are removed, the form reset and this screen
                // closed, and the done screen opens, using the equipment-detail intent variant
                // when mEquipment is set.
                if (saved.IsValid)
                {
                    deleteImageFromAppStorage();
                    ResetAll();
                    Finish();
                    GoogleAnalyticsTracker.GetInstance("YOUR_GA_TRACKING_ID", 10).TrackEvent(
                        "PM Event", "PM Create", AppGlobal.IsOnline());

                    if(mEquipment == null)
                    {
                        StartActivity(CreateDone.CreateWoDoneIntent(this, Core.Module.PM));
                    }
                    else
                    {
                        StartActivity(CreateDone.CreateWoDoneIntentFromEquipmentDetail(this, Core.Module.PM));
                    }

                }
                else
                {
                    // Each known error key marks its field and appends its message; equipment,
                    // assignee and building errors count only while that field is visible, and
                    // "Online" adds only text.
                    foreach (var error in saved.Errors)
                    {
                        if (error.Key == "PropertyID")
                        {
                            UiHelper.SetErrorMode(propertyLabel);
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "EquipmentID" && equipmentDropDown.Visibility == ViewStates.Visible)
                        {
                            UiHelper.SetErrorMode(equipmentLabel);
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "TradeID")
                        {
                            UiHelper.SetErrorMode(tradeLabel);
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "Instructions")
                        {
                            instructionEditText.ErrorMode = true;
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "Task")
                        {
                            titleEditText.ErrorMode = true;
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "EmployeeID" && assigneeDropDown.Visibility == ViewStates.Visible)
                        {
                            assigneeDropDown.ErrorMode = true;
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "BuildingID" && buildingDropDown.Visibility == ViewStates.Visible)
                        {
                            UiHelper.SetErrorMode(buildingLabel);
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "EstimatedTime")
                        {
                            EstimatedTimeButton.ErrorMode = true;
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "Priority")
                        {
                            priorityDropDown.ErrorMode = true;
                            errorText += error.Value + System.Environment.NewLine;
                        }
                        if (error.Key == "Online")
                        {
                            errorText += error.Value + System.Environment.NewLine;
                        }
                    }
                    // If no key produced text, the whole result goes to the generic error notifier
                    // instead of an empty message.
                    if (errorText != "")
                    {
                        GlobalHelper.NotifyGeneralError(this, errorText, "", null);
                    }
                    else
                    {
                        GlobalHelper.NotifyGeneralError(this, saved, null);
                    }
                }
            });
        }

        private void SetupPropertySpinner()
        {
            // Once the property list binds, the passed equipment's property is preselected when
            // given, then buildings load if the selection is a real property; an unmatched ID
            // falls back to position 0.
            propertyDropDown.DataBind(Core.Module.PM, false, () =>
            {
                if (mEquipment != null)
                {
                    if (mEquipment.PropertyID > 0)
                    {
                        propertyDropDown.SetSelection(GetPositionByPropertyId(propertyDropDown, mEquipment.PropertyID));
                    }
                }

                if (propertyDropDown.SelectedProperty.ID > 0)
                {
                        PropertyLoaded();
                }
            });
        }

        /// <summary>
        /// Linear search of the picker's adapter for the entry with the given ID; returns 0 when
        /// there is no adapter or no match, so callers fall back to the first entry.
        /// </summary>
        private int GetPositionByPropertyId(Mellatra.Android.Controls.PropertyPicker propertyDropDown, int propertyID)

        {
            if (propertyDropDown.Adapter == null)
            {
                return 0;
            }

            var adapter = (ArrayAdapter<GenericListView>)propertyDropDown.Adapter;
            for (var i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ID == propertyID)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Same lookup for an ASpinner; a list [blank(0), A(7), B(9)] searched for 9 returns 2, and
        /// searched for 4 returns 0.
        /// </summary>
        private int GetPositionById(ASpinner picker, int id)
        {
            if (picker.Adapter == null)
            {
                return 0;
            }

            var adapter = (ArrayAdapter<GenericListView>)picker.Adapter;
            for (var i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ID == id)
                {
                    return i;
                }
            }

            return 0;
        }

        private void SetupPrioritySpinner()
        {
            // A real Spinner added invisibly beside the priority box supplies the dropdown;
            // OnPriorityClick opens it and OnPrioritySelected copies the chosen value back into
            // the box.
            var prioritySpinner = new Spinner(this);
            ((ViewGroup)priorityDropDown.Parent).AddView(prioritySpinner);
            prioritySpinner.Visibility = ViewStates.Invisible;
            var priorityAdapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, (System.Collections.IList)PRIORITY);
            priorityAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            priorityAdapter.NotifyDataSetChanged();
            prioritySpinner.Adapter = priorityAdapter;
            priorityDropDown.Spinner = prioritySpinner;
        }

        private void SetupTradeSpinner()
        {
            // The trade list gets the blank entry at position 0 so no trade is chosen by default;
            // an empty server list leaves just the blank.
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.GetTrades(), x =>
            {
                List<GenericListView> source;
                if (x.Any())
                {
                    source = x.ToList();
                    source.Insert(0, blankData);
                }
                else
                {
                    source = new List<GenericListView> { blankData };
                }
                var adapter = GetAdapter(source);
                tradeDropDown.Adapter = adapter;

                (tradeDropDown.Adapter as ArrayAdapter).NotifyDataSetChanged();
            });
        }

        private void SetupTitleTextDropBox()
        {
            // The task uses the box's single-line free text (ExitText) rather than its box text;
            // SaveToObject trims it.
            titleEditText = FindViewById<TextDropBox>(Resource.Id.wo_create_task_textdropbox);
            titleEditText.ShowBoxTitle = true;
            titleEditText.ShowDropImage = false;
            titleEditText.BoxTitle = AppGlobal.Resources.GetString("Task", new object[] { }).ToUpper();
            titleEditText.ShowBoxText = false;
            titleEditText.ShowExitText = true;
            titleEditText.ExitTextContentDescription = "WoTitle";
            titleEditText.ExitTextSingleLine = true;
        }

        private void SetupTradeTextDropBox()
        {
            tradeDropDown = FindViewById<ASpinner>(Resource.Id.wo_create_trade_DropBox);
            tradeLabel = FindViewById<TextView>(Resource.Id.wo_create_trade_title);
            tradeLabel.Text = AppGlobal.Resources.GetString("Trade", new object[] { }).ToUpper();
        }

        private void SetupPriorityTextDropBox()
        {
            // The priority box shows its text and title, and SetupPrioritySpinner attaches the
            // hidden spinner that supplies the values.
            priorityDropDown = FindViewById<TextDropBox>(Resource.Id.wo_create_priority_textdropbox);
            priorityDropDown.ShowBoxText = true;
            priorityDropDown.ShowBoxTitle = true;
            priorityDropDown.ShowDefaultSelectedItem = false;
            priorityDropDown.BoxTitle = AppGlobal.Resources.GetString("Priority", new object[] { }).ToUpper();
            priorityDropDown.BoxTextContentDescription = "priority";
            SetupPrioritySpinner();
        }

        private void SetupEquipmentextDropBox()
        {
            // Equipment and its label start hidden and appear once a building's equipment list
            // loads.
            equipmentDropDown = FindViewById<ASpinner>(Resource.Id.wo_create_equipment_DropBox);
            equipmentLabel = FindViewById<TextView>(Resource.Id.wo_create_equipment_title);
            equipmentLabel.Text = AppGlobal.Resources.GetString("Equipment", new object[] { }).ToUpper();

            equipmentDropDown.Visibility = ViewStates.Gone;
            equipmentLabel.Visibility = ViewStates.Gone;
        }

        private void SetupPropertyTextDropBox()
        {
            propertyDropDown = FindViewById<PropertyPicker>(Resource.Id.wo_create_property_DropBox);
            propertyLabel = FindViewById<TextView>(Resource.Id.wo_create_property_title);
            propertyLabel.Text = AppGlobal.Resources.GetString("Property", new object[] { }).ToUpper();
        }

        private void SetupBuildingTextDropBox()
        {
            // Building and its label start hidden; PropertyLoaded reveals them.
            buildingDropDown = FindViewById<ASpinner>(Resource.Id.wo_create_building_DropBox);
            buildingLabel = FindViewById<TextView>(Resource.Id.wo_create_building_title);
            buildingLabel.Text = AppGlobal.Resources.GetString("BUILDING", new object[] { }).ToUpper();

            buildingDropDown.Visibility = ViewStates.Gone;
            buildingLabel.Visibility = ViewStates.Gone;
        }

        private void SetupAssigneeTextDropBox()
        {
            // The assignee box opens the property-scoped assignee picker on tap and stays hidden
            // until a property is chosen.
            assigneeDropDown = FindViewById<TextDropBox>(Resource.Id.wo_create_assignee_textdropbox);
            assigneeDropDown.BoxTitle = AppGlobal.Resources.GetString("assignee_title", new object[] { });
            assigneeDropDown.BoxText = "";
            assigneeDropDown.ShowBoxText = true;
            assigneeDropDown.ShowBoxTitle = true;
            assigneeDropDown.BoxTextContentDescription = "assigneeInput";
            assigneeDropDown.DropImageResource = Resource.Drawable.assignment_ind_dark;
            assigneeDropDown.SetupCustomTextBoxClick(OnAssigneeClick);

            assigneeDropDown.Visibility = ViewStates.Gone;
        }

        private void SetupEstimatedTimeTextDropBox()
        {
            // Tapping the estimated time box shows the time picker created in OnCreate.
            EstimatedTimeButton = FindViewById<TextDropBox>(Resource.Id.wo_create_time_DropBox);
            EstimatedTimeButton.BoxTitle = AppGlobal.Resources.GetString("inspection_estimatedtime", new object[] { }).ToUpper();
            EstimatedTimeButton.BoxText = "";
            EstimatedTimeButton.ShowBoxText = true;
            EstimatedTimeButton.ShowBoxTitle = true;
            EstimatedTimeButton.BoxTextContentDescription = "estimatedTimeInput";
            EstimatedTimeButton.ShowDropImage = false;
            EstimatedTimeButton.SetupCustomTextBoxClick(OnEstimateTimeButtonClick);
        }

        private void SetupInstructionsTextDropBox()
        {
            instructionEditText = FindViewById<TextDropBox>(Resource.Id.wo_create_instruction_textdropbox);
            instructionEditText.ShowBoxText = false;
            instructionEditText.ShowDropImage = false;
            instructionEditText.ShowBoxTitle = true;
            instructionEditText.ShowExitText = true;
            instructionEditText.BoxTitle = AppGlobal.Resources.GetString("Instructions", new object[] { }).ToUpper();
            instructionEditText.ExitTextContentDescription = "instructionInput";
        }

        private void PropertyLoaded()
        {
            // Called once a property with an ID above 0 is selected; reveals building and
            // assignee, then loads that property's buildings.
            assigneeDropDown.Visibility = ViewStates.Visible;
            buildingDropDown.Visibility = ViewStates.Visible;
            buildingLabel.Visibility = ViewStates.Visible;
            UpdateBuildingSpinners();
        }

        private void UpdateBuildingSpinners()
        {
            // When non-empty the building list has no blank entry, so the first building is
            // selected by default; an empty result gets a single entry with ID 0.
            UiHelper.DataBindAsync(this, Data.Areas.GetBuildingList(propertyDropDown.SelectedProperty.ID), x =>
             {
                 ArrayAdapter<GenericListView> adapter;
                 if (x.Any())
                 {
                     adapter = GetAdapter(x.ToList());
                 }
                 else
                 {
                     adapter = GetAdapter(new List<GenericListView> { new GenericListView { ID = 0, Name = "" } });
                 }
                 buildingDropDown.Adapter = adapter;
                 (buildingDropDown.Adapter as ArrayAdapter).NotifyDataSetChanged();

                 if (mEquipment != null)
                 {
                     if (mEquipment.BuildingId > 0)
                     {
                         buildingDropDown.SetSelection(GetPositionById(buildingDropDown, mEquipment.BuildingId));
                     }
                 }
             });
        }

        private ArrayAdapter<GenericListView> GetAdapter(List<GenericListView> request)
        {
            // ArrayAdapter renders each item with its ToString(), using the standard platform
            // spinner layouts for the closed and dropdown views.
            var adapter = new ArrayAdapter<GenericListView>(this, global::Android.Resource.Layout.SimpleSpinnerItem, request);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        private void ResetAll()
        {
            EstimatedTimeButton.BoxText = "";
            // The estimated time text is always cleared, but the picker result is reset only when
            // it holds more than zero minutes.
            if (estimatedTime.result.ToMinute() > 0)
            {
                estimatedTime.ResetResult();
            }
            ResetPropertyRelatedFields();
        }

        private void ResetPropertyRelatedFields()
        {
            // Hides every field that depends on the property and empties the building and
            // equipment adapters; a Count above 0 implies an adapter is attached for the cast to
            // clear.
            buildingDropDown.Visibility = ViewStates.Gone;
            assigneeDropDown.Visibility = ViewStates.Gone;
            equipmentDropDown.Visibility = ViewStates.Gone;
            EquipmentInfo.Visibility = ViewStates.Gone;
            ImmediateDispatch.Visibility = ViewStates.Gone;
            ImmediateDispatchText.Visibility = ViewStates.Gone;
            AssigneeDispatchInfo.Visibility = ViewStates.Gone;
            buildingLabel.Visibility = ViewStates.Gone;
            equipmentLabel.Visibility = ViewStates.Gone;
            assigneeDropDown.BoxText = "";
            EquipmentInfo.Text = "";
            assigneeDropDown.ShowDefaultSelectedItem = false;
            if (buildingDropDown.Count > 0)
            {
                var adapter = (ArrayAdapter)buildingDropDown.Adapter;
                adapter.Clear();
            }
            if (equipmentDropDown.Count > 0)
            {
                var adapter = (ArrayAdapter)equipmentDropDown.Adapter;
                adapter.Clear();
            }

        }

        private WorkOrderPm SaveToObject()
        {
            // Builds the request from current UI state; optional IDs are set only when the
            // selection is above 0, so the blank entry leaves them at default. Priority maps the
            // spinner position through PRIORITY, so position 1 gives 2.
            var workOrderPm = new WorkOrderPm();
            workOrderPm.Title = titleEditText.ExitText.Trim();
            workOrderPm.Instructions = instructionEditText.ExitText.Trim();
            workOrderPm.Priority = PRIORITY[priorityDropDown.Spinner.SelectedItemId];
            workOrderPm.MinutesEstimated = estimatedTime.result.ToMinute();
            workOrderPm.DateScheduled = DueDateTime;
            workOrderPm.PropertyID = propertyDropDown.SelectedProperty.ID;
            workOrderPm.ImmediateDispatch = ImmediateDispatch.Checked;
            if (equipmentDropDown.Count > 0 && equipmentDropDown.SelectedItemId > 0)
            {
                workOrderPm.EquipmentID = (int)equipmentDropDown.SelectedItemId;
            }
            if (buildingDropDown.Count > 0 && buildingDropDown.SelectedItemId > 0)
            {
                workOrderPm.BuildingID = (int)buildingDropDown.SelectedItemId;
            }
            if (tradeDropDown.Count > 0 && tradeDropDown.SelectedItemId > 0)
            {
                workOrderPm.TradeID = (int)tradeDropDown.SelectedItemId;
            }
            if (empData != null)
            {
                workOrderPm.EmployeeAssignedID = empData.ID;
            }
            return workOrderPm;
        }

        private void ResetErrorStatus()
        {
            // Clears error marks on the text boxes and labels before a new submission is
            // evaluated.
            titleEditText.ErrorMode = false;
            instructionEditText.ErrorMode = false;
            assigneeDropDown.ErrorMode = false;
            EstimatedTimeButton.ErrorMode = false;

            UiHelper.ResetErrorMode(equipmentLabel);
            UiHelper.ResetErrorMode(tradeLabel);
            UiHelper.ResetErrorMode(propertyLabel);
            UiHelper.ResetErrorMode(buildingLabel);
        }

        private bool EmployeeIsDispatchable(Employee emp)
        {
            // Dispatchable means an individual, not a pool, whose PM device type is neither NA nor
            // either of the two other listed types; a pool therefore always returns false.
            return !emp.IsPool 
                && emp.PmDeviceType != DeviceType.NA 
                && emp.PmDeviceType != DeviceType.BitanCityDudesPhone
                && emp.PmDeviceType != DeviceType.HudsonseaasgDudesPhone;
        }
    }
}
