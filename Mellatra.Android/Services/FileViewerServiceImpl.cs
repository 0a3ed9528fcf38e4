/*
 * Opens a local file in another app. It checks that the file exists, turns the path into a content
 * URI through the file provider, and starts a view intent with the file's MIME type and read
 * access granted. HandleAction receives None once the intent has started, or Error when the file
 * is missing or any step throws.
 */
using System;
using System.IO;
using Android.Content;
using AndroidX.Core.Content;
using Mellatra.Core;
using Mellatra.Core.Services;
using Serilog;

namespace Mellatra.Android.Services
{
    /// <summary>
    /// Opens a local file in the viewer app for its type (an ACTION_VIEW intent through the app's file provider).
    /// </summary>
    public class FileViewerServiceImpl : IFileViewerService
    {
        private readonly Context context;

        public FileViewerServiceImpl(Context context)
        {
            this.context = context;
        }

        public void Open(string fullfileName, bool isAttach, Action<OpenResult> HandleAction)
        {
            if (string.IsNullOrEmpty(fullfileName) || !File.Exists(fullfileName))
            {
                HandleAction?.Invoke(OpenResult.Error);
                return;
            }

            try
            {
                // GetUriForFile throws for a file outside the provider's configured paths, and
                // StartActivity throws when no app can view the type; both cases land in the
                // catch.
                var uri = FileProvider.GetUriForFile(context, Constants.FileProviderAuthority, new Java.IO.File(fullfileName));
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, FileUtils.GetMimeTypeForFileName(fullfileName));
                // NewTask is set because the stored context need not be an activity.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                context.StartActivity(intent);
                HandleAction?.Invoke(OpenResult.None);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error opening {FilePath} in a viewer", fullfileName);
                HandleAction?.Invoke(OpenResult.Error);
            }
        }
    }
}
