using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client.Shared.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Mellatra.Core
{
    public static class FileUtils
    {
        private static readonly List<string> suffixes;

        /// <summary>
        /// Decimal places used for KB and larger; byte counts are always whole numbers.
        /// </summary>
        private const int PRECISION = 2;

        /// <summary> Image/gif type mime type. </summary>
        public const string ImageGif = "image/*";

        /// <summary> Image/jpeg type mime type. </summary>
        public const string ImageJpg = "image/*";

        /// <summary> Image/png type mime type. </summary>
        public const string ImagePng = "image/*";

        /// <summary> Image/bmp type mime type. </summary>
        public const string ImageBmp = "image/*";

        /// <summary> File/Excel type mime type. </summary>
        public const string FileExcel = "application/vnd.ms-excel";

        /// <summary> File/Word type mime type. </summary>
        public const string FileWord = "application/msword";

        /// <summary> File/Pdf type mime type. </summary>
        public const string FilePdf = "application/pdf";

        /// <summary> File/Binary type mime type. </summary>
        public const string FileBinary = "application/*";

        public static string GetMimeType( this FileView file )
        {
            return GetMimeTypeForFileName( file.FileName );
        }

        public static bool IsImage( this FileView file )
        {
            return IsImageFile( file.FileName );
        }

        public static string GetFileSizeString( this BaseAttachment att )
        {
            return ToFileSizeString(att.FileSize);
        }

        /// <summary>
        /// order is the power of 1024 to divide by. Examples: 500 gives order 0, "500 bytes"; 1536
        /// gives order 1, 1536/1024 = "1.50 KB". Zero or negative sizes use order 0 and print as
        /// bytes. Digits follow the current culture's decimal separator.
        /// </summary>
        public static string ToFileSizeString( long fileSize )
        {
            double order = Math.Floor( ( fileSize > 0 ? Math.Log( fileSize ) : 0 ) / Math.Log( 1024 ) );
            // Clamps to the last suffix, so sizes beyond TB still print in TB, e.g. "2048.00 TB".
            order = Math.Min( order, suffixes.Count - 1);

            var normalisedSize = fileSize/Math.Pow(1024, order);
            return normalisedSize.ToString( order == 0? "F0": "F" + PRECISION )
                   + " " + suffixes[(int)order];
        }

        /// <summary>
        /// Each suffix index equals the power of 1024 it stands for, so entries must stay in
        /// ascending order.
        /// </summary>
        static FileUtils ()
        {
            var suffixList = new List<string>();
            suffixList.Add("bytes" );
            suffixList.Add("KB" );
            suffixList.Add("MB" );
            suffixList.Add("GB" );
            suffixList.Add("TB" );

            suffixes = suffixList;
        }

        /// <summary>
        /// Based on the extension of the provided file name, this method will return the appropriate mime type
        /// for the file (Such as "image/jpg" or "application/pfd"). If the mime type is and image type,
        /// "image/*" is returned.
        /// </summary>
        /// <param name="fileName">Name of the file to return mime type for.</param>
        /// <returns>The mime type of the file.</returns>
        public static string GetMimeTypeForFileName( string fileName )
        {
            // A name without an extension gives an empty string and falls to FileBinary. A null
            // name makes GetExtension return null, and ToLower then throws.
            var ext = System.IO.Path.GetExtension( fileName ).ToLower();
            switch ( ext )
            {
                case ".pdf":
                {
                    return FilePdf;
                }
                case ".doc":
                case ".docx":
                {
                    return FileWord;
                }
                case ".xls":
                case ".xlsx":
                {
                    return FileExcel;
                }
                case ".jpg":
                case ".jpeg":
                {
                    return ImageJpg;
                }
                case ".bmp":
                {
                    return ImageBmp;
                }
                case ".gif":
                {
                    return ImageGif;
                }
                case ".png":
                {
                    return ImagePng;
                }
                default:
                {
                    // unknown file type but possible to display.
                    return FileBinary;
                }
            }
        }

        /// <summary>
        /// Keep this list in step with the image cases in GetMimeTypeForFileName.
        /// </summary>
        public static bool IsImageFile( string fileName )
        {
            var ext = System.IO.Path.GetExtension( fileName ).ToLower();
            switch ( ext )
            {
                case ".gif":
                case ".png":
                case ".bmp":
                case ".jpeg":
                case ".jpg":
                {
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Copies only top-level files from sourceZipDir. Each call uses its own GUID-named temp
        /// folder, so concurrent calls do not mix files.
        /// </summary>
        public static FileInfo CreateZipFile(string sourceZipDir, string zipBaseFileName)
        {
            // Create temp zip folder... could copy files to zip dir directly, but do we want temp files being deleted
            // or added to other zip's.
            var tmpZipDir = Path.Combine(Constants.CacheDirectory, "zip_" + Guid.NewGuid().ToString() );
            Directory.CreateDirectory(tmpZipDir);
        
            // Copy files to zip folder
            Directory.GetFiles( sourceZipDir, "*.*", SearchOption.TopDirectoryOnly).Each( x =>
                {
                    var srcInfo = new FileInfo(x);
                    srcInfo.CopyTo( Path.Combine( tmpZipDir, srcInfo.Name ) );
                });
            // Create zip
            var zipFileName = zipBaseFileName + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm", CultureInfo.InvariantCulture) + ".zip";
            var zip = Path.Combine( Constants.CacheDirectory, zipFileName );
            // The name only has minute resolution, so a second call with the same base name in the
            // same minute replaces the earlier zip. CreateFromDirectory throws if the target
            // exists, and File.Delete does nothing if it is absent.
            File.Delete( zip ); // Remove any existing zip with the same name
            // The zip is written outside tmpZipDir, so it is not included in itself and survives
            // the folder's deletion.
            ZipFile.CreateFromDirectory(tmpZipDir, zip);
        
            // Delete temp zip folder
            Directory.Delete(tmpZipDir, true);
        
            // Return zip file info
            return new FileInfo(zip);
        }
    }

}
