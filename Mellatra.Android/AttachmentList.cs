/*
 * Shows attachments in a list and, when one is chosen, downloads it behind a cancellable
 * horizontal progress dialog, then hands the file to another app through an ACTION_VIEW intent.
 * Every download shares the fields cancelToken and progressDialog. StartProgress must run before
 * each download call, because that call reads the token StartProgress creates; StopProgress tears
 * both down. Progress and completion callbacks are marshalled onto the UI thread through the
 * hosting Activity, so the list must be created with an Activity context. Equipment attachments
 * use a separate download call when the list was built for equipment detail.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Webkit;
using Android.Views;
using Android.Text;

using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;

using AndroidX.Core.Content;

using Serilog;

namespace Mellatra.Android
{
    public class AttachmentList : ListView
    {
        public AttachmentList(Context context)
            : this(context, null, 0)
        {
        }

        /// <summary>
        /// isForEquipDetail decides whether equipment attachments are fetched with
        /// ViewAttachmentForEquipment or ViewAttachment.
        /// </summary>
        public AttachmentList(Context context, bool fromEquipmentDetail)
            : this(context, null, 0)
        {
            isForEquipDetail = fromEquipmentDetail;
        }

        public AttachmentList(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public AttachmentList(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }

        protected AttachmentList(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }

        private void StartProgress(string fileName)
        {
            // Cancelling the earlier token first makes any download still running discard its
            // result in OnDownloadComplete, so only the latest selection opens.
            if (cancelToken != null)
            {
                cancelToken.Cancel();
            }

            if (progressDialog != null)
            {
                progressDialog.Dispose();
            }

            cancelToken = new CancellationTokenSource();

            progressDialog = new ProgressDialog(Context);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            // Back and outside taps cannot dismiss the dialog. Its Cancel button, which calls
            // StopProgress, is the only way out.
            progressDialog.SetCancelable(false);
            // 100 matches the PercentComplete scale reported by the download callbacks.
            progressDialog.Max = 100;
            progressDialog.SetButton(AppGlobal.Resources.GetString("button_cancel"), (s, o) =>
            {
                StopProgress();
            });
            progressDialog.SetMessage(AppGlobal.Resources.GetString("login_downloading") + " " + fileName);

            progressDialog.Show();
        }

        private void StopProgress()
        {
            // The null check makes repeated calls harmless, for example when Cancel is tapped and
            // completion arrives later.
            if (progressDialog == null)
            {
                return;
            }

            progressDialog.Dismiss();
            progressDialog.Progress = 0;
            progressDialog.Dispose();
            progressDialog = null;

            // Cancelling after the dialog is gone tells OnDownloadComplete to ignore whatever the
            // download returns.
            cancelToken.Cancel();
        }

        public void OnAttachmentSelected(FileAttachment attachment)
        {
            StartProgress(attachment.FileName);

            // The token is read after StartProgress has replaced it, so it belongs to this
            // download alone.
            Data.FileAttachments.ViewAttachment(attachment.ID, OnDownload, cancelToken.Token)
                .ContinueWith(OnDownloadComplete);
        }

        public void OnAttachmentSelected(EquipmentAttachment attachment)
        {
            StartProgress(attachment.FileName);

            if (isForEquipDetail)
            {
                Data.EquipmentAttachments.ViewAttachmentForEquipment(attachment.ID, OnDownload, cancelToken.Token)
                .ContinueWith(OnDownloadComplete);
            }
            else
            {
                Data.EquipmentAttachments.ViewAttachment(attachment.ID, OnDownload, cancelToken.Token)
                .ContinueWith(OnDownloadComplete);
            }
        }

        private void OnDownload(DownloadProgressEventArgs args)
        {
            // Avoids posting to the UI thread when the percentage has not changed.
            if (progressDialog != null && progressDialog.Progress != args.PercentComplete)
            {
                (this.Context as Activity).RunOnUiThread(() =>
                {
                    // Checked again because StopProgress may have cleared the dialog between
                    // posting and running.
                    if (progressDialog != null)
                    {
                        progressDialog.Progress = args.PercentComplete;
                    }
                });
            }
        }

        private void OnDownloadComplete(Task<FileView> task)
        {
            // A cancelled download ends here silently, with no error and no viewer.
            if (cancelToken.IsCancellationRequested)
            {
                return;
            }

            (this.Context as Activity).RunOnUiThread(() =>
            {
                StopProgress();

                // Faulted and cancelled tasks are handled before task.Result is read, because
                // reading Result on those tasks throws.
                if (task.IsFaulted)
                {
                    UiHelper.NotifyAppError(this.Context, task.Exception);
                    return;
                }

                if (task.IsCanceled)
                {
                    return;
                }

                if (task.Result.Success)
                {
                    OpenAttachment(task.Result);
                }
                else
                {
                    UiHelper.ShowMessage(this.Context, task.Result.FailReason);
                }
            });
        }

        private void OpenAttachment(FileView x)
        {
            string mimeType = FileUtils.GetMimeType(x);

            global::Android.Net.Uri filePath;
            var intent = new Intent(Intent.ActionView);

            // From API 23 the file is shared as a content URI through FileProvider with a
            // temporary read grant. Earlier versions use a plain file URI.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                filePath = FileProvider.GetUriForFile(Context, Constants.FileProviderAuthority, new Java.IO.File(x.FilePath));
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            }
            else
            {
                filePath = global::Android.Net.Uri.FromFile(new Java.IO.File(x.FilePath));
            }

            try
            {
                intent.SetDataAndType(filePath, mimeType);
                intent.AddFlags(ActivityFlags.ClearTop);
                // Throws when no installed app handles the MIME type. The catch logs the path and
                // shows an error message instead.
                Context.StartActivity(intent);

                //start ga report
                AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackEvent("View Attachment", "View TR WO Attachment", AppGlobal.IsOnline());
                //end ga report
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Warning(ex, "Error opening attachment with {FilePath}", x.FilePath);
                UiHelper.NotifyError(
                    this.Context,
                    AppGlobal.Resources.GetString("Error_open_attachment_application")
                );
            }
        }

        private CancellationTokenSource cancelToken;
        private ProgressDialog progressDialog;

        private bool isForEquipDetail;
    }
}
