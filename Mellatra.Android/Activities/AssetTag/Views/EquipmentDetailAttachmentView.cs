/*
 * Shows the equipment's attachments in a list that is built at runtime and added to a container in
 * the activity's layout. The constructor copies the given array, builds the views and binds the
 * array; a null or empty array shows the no-attachments view instead. Tapping a row passes that
 * attachment to the AttachmentList. Each row shows the attachment's ToString text and a size
 * string from FileUtils.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Android.Adapters;
using Mellatra.Core;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.AssetTag.Views
{
    public class EquipmentDetailAttachmentView
    {
        private readonly Context mContext;

        private TextView EquipName;
        private TextView EquipAddress;
        private ImageButton createBtn;
        private AttachmentList attachmentListView;
        private LinearLayout attachmentListContainer;

        EquipmentAttachment[] Attachments;
        protected MellatraAdapter<AttachmentViewHolder, EquipmentAttachment> equipAttachAdapter;
        protected LinearLayout newAttachmentBtnView;
        private LinearLayout noAttachmentView;
        private TextView noAttachmentTextView;

        /// <summary>
        /// Working copy of the constructor's attachments; bindWithList clears it once a non-empty
        /// array has been bound.
        /// </summary>
        private List<EquipmentAttachment> attachments = new List<EquipmentAttachment>();

        public EquipmentDetailAttachmentView(Context context, EquipmentAttachment[] Attachments)
        {
            mContext = context;
            this.Attachments = Attachments;
            if (this.Attachments != null)
            {
                attachments.AddRange(Attachments);
            }

            initViews();
            // Must come after initViews, which assigns attachmentListContainer.
            setListContainerHeight();
        }

        /// <summary>
        /// Replaces the container's layout parameters so it fills its parent in both directions.
        /// </summary>
        private void setListContainerHeight()
        {
            attachmentListContainer.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
        }


        private void initViews()
        {
            attachmentListContainer = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.attachmentListContainer);
            // The list is created in code and added to the container below.
            attachmentListView = new AttachmentList(mContext, true);

            noAttachmentView = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.noAttachmentView);
            noAttachmentTextView = ((Activity)mContext).FindViewById<TextView>(Resource.Id.noAttachmentText);
            noAttachmentTextView.Text = AppGlobal.Resources.GetString("No_Attachments");

            equipAttachAdapter = new MellatraAdapter<AttachmentViewHolder, EquipmentAttachment>(mContext, Resource.Layout.AttachmentListItem,
                OnBindAttachmentItem);

            attachmentListView.Adapter = equipAttachAdapter;
            attachmentListContainer.AddView(attachmentListView);
            // Binds the array that was passed to the constructor.
            bindWithList(Attachments);
        }

        /// <summary>
        /// Public so callers can rebind with new attachments. A non-empty array hides the
        /// no-attachments view, binds the adapter and subscribes to row selection. A null or empty
        /// array shows the no-attachments view and leaves the adapter's current rows in place.
        /// </summary>
        public void bindWithList(EquipmentAttachment[] aAttachments)
        {
            if (aAttachments != null && aAttachments.Length > 0)
            {
                noAttachmentView.Visibility = ViewStates.Gone;
                equipAttachAdapter.DataBind(aAttachments);
                equipAttachAdapter.ItemSelected += OnAttachmentSelected;
                attachments.Clear();
            }
            else
            {
                noAttachmentView.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Ignores selections that carry no item.
        /// </summary>
        private void OnAttachmentSelected(object sender, MellatraItemSelectedEventArgs<EquipmentAttachment> mellatraItemSelectedEventArgs)
        {
            var item = mellatraItemSelectedEventArgs.Item;
            if (item != null)
            {
                attachmentListView.OnAttachmentSelected(item);
            }

        }

        private void OnCreateClicked(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Row binder passed to the adapter. The file name comes from the attachment's ToString and
        /// the size text from FileUtils.GetFileSizeString.
        /// </summary>
        private void OnBindAttachmentItem(AttachmentViewHolder viewHolder, BaseAttachment attachment)
        {
            viewHolder.FileName.Text = attachment.ToString();
            viewHolder.FileSize.Text = FileUtils.GetFileSizeString(attachment);
        }

        public void SetEquipName(string name)
        {
            EquipName.Text = name;
        }

        public void SetEquipAddress(string address)
        {
            EquipAddress.Text = address;
        }

        /// <summary>
        /// Returns false only when all three fields are null.
        /// </summary>
        bool isViewsAvailable()
        {
            if (EquipName == null && EquipAddress == null && createBtn == null)
            {
                return false;
            }

            return true;
        }
    }
}
