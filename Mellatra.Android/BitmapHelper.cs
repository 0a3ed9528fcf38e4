/*
 * Turns an image file on disk into a downscaled, EXIF-upright JPEG copy in the app's external
 * "Temp" folder, and returns that copy's full path. ScaleBitmap drives the pipeline:
 * LoadInMemoryBitmap encodes the result of LoadScaledBitmap into memory, and ScaleBitmap writes
 * that to the temp file. LoadScaledBitmap first reads only the image bounds to pick a sample
 * ratio, then decodes at that ratio, then rotates by the EXIF orientation. Each of these three
 * stages opens its own input stream from the ContentResolver, because a decoded stream has already
 * been read to the end.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Exceptions;
using Uri = Android.Net.Uri;
using Bitmap = Android.Graphics.Bitmap;

namespace Mellatra.Android;

public static class BitmapHelper
{
    /// <summary>
    /// 临时文件存储原图
    /// </summary>
    public static string ScaleBitmap(Context context, string imagePath, ContentResolver contentResolver)
    {            
        // The path is turned into a file URI so it can be opened through the ContentResolver; the
        // null-forgiving operator assumes parsing yields a value.
        var uri = Uri.Parse($@"file://{imagePath}")!;
            
        var tempFilePath = Path.Combine(context.GetExternalFilesDir(null)!.AbsolutePath, "Temp");
        var templFileInfo = new Acr.IO.File(uri.Path);                        
            
        if (!Directory.Exists(tempFilePath))
        {
            Directory.CreateDirectory(tempFilePath);
        }
            
        // The copy keeps the source file's name, so two sources with the same name share one temp
        // file and the later call overwrites it.
        var tempFileName = Path.Combine(tempFilePath, templFileInfo.Name);
                    
        var memoryStream = LoadInMemoryBitmap(uri, contentResolver);
        // A null stream means the image could not be decoded or sized; the caller gets null and no
        // temp file is written.
        if (memoryStream == null)
        {
            Console.WriteLine("Loading InMemoryBitmap failed...");
            return null;
        }

        var fileSystem = Mvx.Resolve<Acr.IO.IFileSystem>();
            
        var cachedFile = fileSystem.GetFile(tempFileName);
        // Any earlier copy with this name is deleted before the new JPEG is written.
        if (cachedFile.Exists)
        {
            cachedFile.Delete();
        }

        using (var streamWriter = cachedFile.Create())
        {                
            memoryStream.CopyTo(streamWriter);
        }
                            
        cachedFile = fileSystem.GetFile(tempFileName);

        return cachedFile.FullName;
    }
        

    /// <summary>
    /// Compresses the scaled bitmap to JPEG into a new MemoryStream and rewinds it. Returns null
    /// when no bitmap could be loaded.
    /// </summary>
    private static MemoryStream LoadInMemoryBitmap(Uri uri, ContentResolver contentResolver)
    {
        var memoryStream = new MemoryStream();
        var scaleBitmap = LoadScaledBitmap(uri, contentResolver);
        if (scaleBitmap == null)
        {
            return null;
        }
        Console.WriteLine("BitmapHelper::MemoryStream:: bitmap size = " + scaleBitmap.GetBitmapInfo().Width * scaleBitmap.GetBitmapInfo().Height);
        // The bitmap is disposed once it is compressed, because only the encoded bytes are needed
        // from here on.
        using (scaleBitmap)
        {
            // JPEG quality on Android's 0–100 scale.
            const int compressSize = 75;
            scaleBitmap.Compress(Bitmap.CompressFormat.Jpeg, compressSize, memoryStream);
        }

        // Rewinds the stream so the CopyTo in ScaleBitmap reads from the first byte and does not
        // copy nothing.
        memoryStream.Seek(0, SeekOrigin.Begin);
        Console.WriteLine("BitmapHelper::LoadInMemoryBitmap:: memoryStream size = " + memoryStream.Length);
        return memoryStream;
    }
        

    /// <summary>
    /// The sample ratio is the ceiling of the longest side divided by maximumDimension. For a
    /// 4000×3000 image, 4000 / 1600 = 2.5, which rounds up to 3. For a 1200-pixel image, 0.75
    /// rounds up to 1, so it is decoded at full size.
    /// </summary>
    private static Bitmap LoadScaledBitmap(Uri uri, ContentResolver contentResolver, int maximumDimension = 1600)
    {
        int resampleRatio = (int)Math.Ceiling(((double)GetMaximumDimension(contentResolver, uri)) / maximumDimension);

        // If the bounds come back as zero or negative because the decode failed, the ratio is
        // below 1 and null is returned.
        if (resampleRatio < 1)
        {
            Mvx.Trace("This should never happen...");
            return null;
        }

        var resampledBitmap = LoadResampledBitmap(contentResolver, uri, resampleRatio);
        // If reading EXIF or rotating throws, the unrotated bitmap is returned instead.
        try
        {
            return ExifRotateBitmap(contentResolver, uri, resampledBitmap);
        }
        catch (Exception sysException)
        {
            Mvx.Trace(@"Problem seem in Exit Rotate {0}", sysException.ToLongString());
            return resampledBitmap;
        }
    }
        
    private static Bitmap LoadResampledBitmap(ContentResolver contentResolver, Uri uri, int sampleSize)
    {
        using (var input = contentResolver.OpenInputStream(uri))
        {
            var options = new global::Android.Graphics.BitmapFactory.Options { InSampleSize = sampleSize };
            return global::Android.Graphics.BitmapFactory.DecodeStream(input, null, options);
        }
    }


    private static int GetMaximumDimension(ContentResolver contentResolver, Uri uri)
    {
        using (var input = contentResolver.OpenInputStream(uri))
        {
            // InJustDecodeBounds fills only OutWidth and OutHeight and allocates no pixels.
            var options = new global::Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            global::Android.Graphics.BitmapFactory.DecodeStream(input, null, options);
            return Math.Max(options.OutWidth, options.OutHeight);
        }
    }


    // NOTE - this does not clean up the original bitmap
    private static Bitmap ExifRotateBitmap(ContentResolver contentResolver, Uri uri, Bitmap bitmap)
    {
        if (bitmap == null)
        {
            return null;
        }

        using (var input = contentResolver.OpenInputStream(uri))
        {
            var exif = new global::Android.Media.ExifInterface(input);
            var orientation = exif.GetAttributeInt(global::Android.Media.ExifInterface.TagOrientation,
                (int) global::Android.Media.Orientation.Normal);
            var angle = ExifToDegrees(orientation);

            // Returns the same instance when no rotation is needed. Otherwise a new rotated bitmap
            // is returned and the input stays allocated.
            if (angle == 0)
            {
                return bitmap;
            }

            using (var matrix = new global::Android.Graphics.Matrix())
            {
                matrix.PreRotate(angle);
                // Filtering is turned on so the rotated pixels are smoothed.
                return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            }
        }
    }

    /// <summary>
    /// Only the three pure-rotation EXIF values map to an angle. Normal, mirrored, transposed and
    /// unknown values all give 0, so those images are left as they are.
    /// </summary>
    private static int ExifToDegrees(int exifOrientation)
    {
        switch (exifOrientation)
        {
            case (int)global::Android.Media.Orientation.Rotate90:
                return 90;
            case (int)global::Android.Media.Orientation.Rotate180:
                return 180;
            case (int)global::Android.Media.Orientation.Rotate270:
                return 270;
            default:
                return 0;
        }
    }
}
