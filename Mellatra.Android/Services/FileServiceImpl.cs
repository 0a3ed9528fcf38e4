/*
 * Implements the shared file service with System.IO. A rooted path counts as native and is used as
 * given; other paths go through the base class's mapping. Writing, moving and copying create the
 * destination folder first, and moves and copies replace an existing destination file.
 */
using System.IO;
using Android.App;
using Mellatra.Core.Services;

namespace Mellatra.Android.Services
{
    /// <summary>
    /// Files of the app: relative paths are taken under the app's own files folder, external ones under its
    /// external files folder (where the camera, gallery and viewers can reach them).
    /// </summary>
    public class FileServiceImpl : AbstractFileService
    {
        public override string LocalDirectory
        {
            get { return Application.Context.FilesDir.AbsolutePath; }
        }

        public override string ExternalDirectory
        {
            get { return Application.Context.GetExternalFilesDir(null).AbsolutePath; }
        }

        public override bool FileExists(string filePath)
        {
            return File.Exists(GetPath(filePath));
        }

        public override void DeleteFile(string filePath)
        {
            var nativePath = GetPath(filePath);
            // Nothing happens when the file is absent.
            if (File.Exists(nativePath))
                File.Delete(nativePath);
        }

        public override void EnsureDirectoryExists(string dir)
        {
            // A rooted dir is created as given; a relative one is first passed through
            // NativeExternalPath.
            Directory.CreateDirectory(IsNativePath(dir) ? dir : NativeExternalPath(dir));
        }

        protected override bool IsNativePath(string path)
        {
            return Path.IsPathRooted(path);
        }

        protected override Stream GetFileStream(string fullFilePath, bool create)
        {
            // Read mode opens an existing file read-only and throws FileNotFoundException when it
            // is missing.
            if (!create)
                return new FileStream(fullFilePath, FileMode.Open, FileAccess.Read);

            var folder = Path.GetDirectoryName(fullFilePath);
            // A bare file name has no folder part, so no folder is created for it.
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            // FileMode.Create truncates a file that already exists.
            return new FileStream(fullFilePath, FileMode.Create, FileAccess.ReadWrite);
        }

        protected override void MoveFile(string fullPathSrc, string fullPathDest)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fullPathDest));
            // The true flag lets the move replace an existing destination; the source no longer
            // exists afterward.
            File.Move(fullPathSrc, fullPathDest, true);
        }

        protected override void CopyFile(string fullPathSrc, string fullPathDest)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fullPathDest));
            File.Copy(fullPathSrc, fullPathDest, true);
        }
    }
}
