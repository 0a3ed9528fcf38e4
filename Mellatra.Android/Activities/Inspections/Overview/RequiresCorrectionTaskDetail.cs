/*
 * Detail screen for a requires-correction task. After the base builds the layout, it fetches the
 * task's attachments from the view model and adds one row per attachment to a linear layout. Each
 * row shows the file name and opens that attachment through the view model when tapped. Losing the
 * network shows the same overview-disabled warning as the list screen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Core.ViewModels.Inspection.Overview;

namespace Mellatra.Android.Activities.Inspections.Overview
{
    [Activity(Label = "RequiresCorrectionTaskDetail", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RequiresCorrectionTaskDetail : BaseInspectionFragmentActivity
    {

        protected override string Title
        {
            get { return this["Details"].ToUpper(); }
        }

        protected override int LayoutResourceID => Resource.Layout.RequiresCorrectionTaskDetail;

        public new RequiresCorrectionTaskDetailVM ViewModel
        {
            get
            {
                return (RequiresCorrectionTaskDetailVM)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Not awaited, so OnViewModelSet returns at once and the rows are added when the fetch
            // completes.
            initAttachmentListAsync();
        }

        protected override void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs args)
        {
            base.OnNetworkStatusChanged(sender, args);

            if (!args.isConnect)
            {
                UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"));
            }
        }

        private async void initAttachmentListAsync()
        {
            var attachmentListLL = FindViewById<LinearLayout>(Resource.Id.attachmentListLL);
            
            var attachmentList = await this.ViewModel.GetAttachmentsAsync();

            // Rows are added only when HasAttachments is true and the returned array is non-null
            // and non-empty; otherwise the layout stays as inflated.
            if (this.ViewModel.HasAttachments)
            {
                var inflaterAttachment = LayoutInflater.From(this);

                //add this into UI Element


                if (attachmentList != null && attachmentList.Length > 0)

                {
                    for (var i = 0; i < attachmentList.Length; i++)
                    {
                        // A fresh variable on each pass, so each click handler keeps its own
                        // attachment rather than sharing the loop index.
                        var attachment = attachmentList[i];
                        var view = inflaterAttachment.Inflate(Resource.Layout.AttachmentAdapter, null);
                        LinearLayout.LayoutParams lay = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        // Each row fills the width and gets a bottom margin of 4 dp, converted to
                        // pixels for the screen's density.
                        lay.SetMargins(0, 0, 0, GlobalHelper.DipToPixel(this, 4));
                        view.LayoutParameters = lay;

                        var attchBtn = view.FindViewById<TextView>(Resource.Id.attchmentBtn);
                        attchBtn.Text = attachmentList[i].FileName;
                        // After this line, the text view can no longer be found by the
                        // attchmentBtn id.
                        attchBtn.Id = attachmentList[i].AttachmentId;
                        view.Click += delegate (object sender, EventArgs EventArgs)
                        {
                            this.OnViewAttachment(sender, EventArgs, attachment);
                        };
                        attachmentListLL.AddView(view);
                    }

                }


            }

        }
        /// <summary>
        /// Only the captured attachment is used; sender and the event args are passed in but not
        /// read.
        /// </summary>
        private void OnViewAttachment(object sender, EventArgs e, Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.TaskAttachmentMetadataVM attachment)
        {
            this.ViewModel.DisplayAttachment(attachment);
        }
    }
}
