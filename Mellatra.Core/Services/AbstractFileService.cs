/*
 * Base file service that maps app-relative paths onto a platform's local directory and copies or
 * moves files into its external directory. A path that IsNativePath accepts is used unchanged; any
 * other path is joined to LocalDirectory before GetFileStream opens or creates it. The write
 * helpers build on CreateNewFileStream, so the platform-specific work lives in the abstract
 * members a subclass provides.
 */
using System;
using System.IO;

namespace Mellatra.Core.Services
{
    public abstract class AbstractFileService : IFileService
    {          
        /// <summary>
        /// For example "photos/a.jpg", when IsNativePath rejects it, becomes LocalDirectory
        /// combined with "photos/a.jpg".
        /// </summary>
        protected virtual string GetPath(string path)
        {
           return IsNativePath(path) 
               ? path 
               : NativePath(path);
        }
        public virtual string NativePath(string path)
        {
            return Path.Combine(LocalDirectory, path);   
        }
      
        public virtual string NativeExternalPath(string path)
        {
            return Path.Combine(ExternalDirectory, path);
        }

        public virtual Stream OpenFileStream(string filePath)
        {
            var nativePath = GetPath(filePath);
            // false asks GetFileStream to open an existing file rather than create one.
            return GetFileStream(nativePath, false);
        }

        public virtual Stream CreateNewFileStream(string filePath)
        {
            var nativePath = GetPath(filePath);
            return GetFileStream(nativePath, true);
        }

        public virtual void WriteFile(string filePath, byte[] bytes)
        {
            // The writer is disposed before the stream it wraps, which flushes the bytes into the
            // file.
            using (var stream = CreateNewFileStream(filePath))
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(bytes);
            }
        }

        public virtual void WriteFile(string filePath, Stream stream)
        {
            using (var fileStream = CreateNewFileStream(filePath))
            {
                // Copies from the source stream's current position to its end; the source is not
                // disposed here.
                stream.CopyTo(fileStream);   
            }            
        }

        /// <summary>
        /// Only the file name is kept for the destination: "sub/a.jpg" is taken from
        /// LocalDirectory/sub/a.jpg and lands at ExternalDirectory/a.jpg. The source always goes
        /// through NativePath, not GetPath.
        /// </summary>
        public virtual string MoveToExternal(string localFileName)
        {
            string fileName = Path.GetFileName(localFileName);
            string fullPathSrc = NativePath(localFileName);
            string fullPathDest = Path.Combine(ExternalDirectory, fileName);

            MoveFile(fullPathSrc, fullPathDest);
            return fullPathDest;
        }

        /// <summary>
        /// Same path mapping as MoveToExternal but leaves the local file in place; unlike
        /// MoveToExternal it is not virtual.
        /// </summary>
        public string CopyToExternal(string localFileName)
        {
            string fileName = Path.GetFileName(localFileName);
            string fullPathSrc = NativePath(localFileName);
            string fullPathDest = Path.Combine(ExternalDirectory, fileName);

            CopyFile(fullPathSrc, fullPathDest);
            return fullPathDest;
        }

        protected abstract bool IsNativePath(string path);
        protected abstract Stream GetFileStream(string fullFilePath, bool create);
        protected abstract void MoveFile(string fullPathSrc, string fullPathDest);
        protected abstract void CopyFile(string fullPathSrc, string fullPathDest);
        
        public abstract bool FileExists(string filePath);
        
        public abstract void DeleteFile(string filePath);

        public abstract void EnsureDirectoryExists(string dir);

        public abstract string ExternalDirectory { get; }

        public abstract string LocalDirectory { get; }

    }
}
