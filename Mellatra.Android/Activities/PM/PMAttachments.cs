/*
 * Lists the attachments of the current PM work order and lets the user add a photo to it. The work
 * order's own files and its equipment's documents are merged into one adapter. LoadAttachmentView
 * inflates the list, wires the adapter and the New button, and fills the list.
 * ReloadAttachmentList runs the same fetch again on each resume once viewsLoaded is set, so the
 * list is refetched when the user comes back from AttachImage. A tap reaches OnItemSelected
 * through the adapter, which passes the attachment to the AttachmentList overload for its concrete
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Android.Adapters;
using Mellatra.Core;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;
using static Mellatra.Core.Data;

namespace Mellatra.Android.Activities.PM
{
    /// <summary>
    /// The PM's attachments: the files attached to the work order and the documents of its equipment.
    /// A tap downloads and opens one; New attaches a photo to the work order.
    /// </summary>
    [Activity(Label = "PMAttachments", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class PMAttachments : PMDetail
    {
        private AttachmentList attachList;
        private MellatraAdapter<AttachmentViewHolder, BaseAttachment> adapter;
        private Button newBtn;

        protected override void OnCreate(Bundle bundle)
        {
            // The detail type is stored before base.OnCreate runs, so it is already in place for
            // the base class's creation steps.
            GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Attachment);
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            ScreenName = "PM Attachments";
            base.OnResume();
            type = MenuType.Attachments;
            SetDefaultMenuItem(4);

            // Before the views exist there is nothing to reload; the first fill comes from the end
            // of LoadAttachmentView.
            if (viewsLoaded)
            {
                ReloadAttachmentList();
            }
        }

        protected override void OnDestroy()
        {
            // newBtn is assigned after adapter in LoadAttachmentView, so a non-null button means
            // both handlers were attached; when the view was never loaded, both fields are null
            // and nothing is detached.
            if (newBtn != null)
            {
                newBtn.Click -= OnNewClick;
                adapter.ItemSelected -= OnItemSelected;
            }

            base.OnDestroy();
        }

        protected override void LoadAttachmentView()
        {
            SetupViews(4, MenuType.Attachments, AppGlobal.Resources.GetString("Attachments").ToUpper(), PMDetailType.Attachment);

            var attachmentView = LayoutInflater.Inflate(Resource.Layout.PmAttachmentView, null, false);
            pm_views.AddView(attachmentView);

            adapter = new MellatraAdapter<AttachmentViewHolder, BaseAttachment>(this, Resource.Layout.AttachmentListItem, OnBindItemView);
            adapter.ItemSelected += OnItemSelected;
            attachList = attachmentView.FindViewById<AttachmentList>(Resource.Id.pm_attach_listview);
            attachList.Adapter = adapter;

            var emptyText = attachmentView.FindViewById<TextView>(Resource.Id.no_attachment_tv);
            emptyText.Text = AppGlobal.Resources.GetString("No_Attachments");
            attachList.EmptyView = emptyText;

            newBtn = attachmentView.FindViewById<Button>(Resource.Id.newAttachmentBtn);
            newBtn.Text = AppGlobal.Resources.GetString("New_Attachment");
            newBtn.Click += OnNewClick;

            ReloadAttachmentList();
        }

        protected override void ReloadAttachmentList()
        {
            // A call that comes before LoadAttachmentView has created the adapter has nothing to
            // bind to and does nothing.
            if (adapter == null)
            {
                return;
            }

            // The fetch runs as a task, and its merged result is handed to adapter.DataBind.
            UiHelper.DataBindAsync(this, GetAttachments(), x => adapter.DataBind(x));
        }

        private async Task<IEnumerable<BaseAttachment>> GetAttachments()
        {
            // The two lists are awaited one after the other; the work order's files come first in
            // the merged list, followed by the equipment documents.
            var files = await FileAttachments.GetByWorkOrder(WorkOrderID, Module.PM);
            var equipmentFiles = await EquipmentAttachments.GetByWorkOrder(WorkOrderID);

            // The files are cast to the common base type so both sequences can be concatenated,
            // and ToList materializes the merged list once.
            return files.Cast<BaseAttachment>().Concat(equipmentFiles).ToList();
        }

        private void OnBindItemView(AttachmentViewHolder viewHolder, BaseAttachment attachment)
        {
            viewHolder.FileName.Text = attachment.ToString();
            viewHolder.FileSize.Text = attachment.GetFileSizeString();
        }

        private void OnItemSelected(object sender, MellatraItemSelectedEventArgs<BaseAttachment> args)
        {
            // GetAttachments yields only these two kinds, so an item that is not a FileAttachment
            // is cast to EquipmentAttachment to select the other overload.
            var file = args.Item as FileAttachment;
            if (file != null)
            {
                attachList.OnAttachmentSelected(file);
            }
            else
            {
                attachList.OnAttachmentSelected((EquipmentAttachment)args.Item);
            }
        }

        private void OnNewClick(object sender, EventArgs e)
        {
            // AttachImage receives the work order ID and the PM module as an int, which tells it
            // where the new attachment belongs.
            var intent = new Intent(this, typeof(AttachImage));
            intent.PutExtra("WorkOrderID", WorkOrderID);
            intent.PutExtra("Module", (int)Module.PM);
            StartActivity(intent);
        }
    }
}
