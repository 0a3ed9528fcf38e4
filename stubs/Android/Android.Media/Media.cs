// Stand-in for Mono.Android (Xamarin.Android): Android.Media.ExifInterface (reads the orientation tag of JPEG files).
using System.IO;

namespace Android.Media
{
	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		Rotate180 = 3,
		Rotate90 = 6,
		Rotate270 = 8,
	}

	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		private readonly int? orientation;

		public ExifInterface(string filename)
		{
			using (var stream = File.OpenRead(filename))
				orientation = ReadOrientation(stream);
		}

		public ExifInterface(Stream inputStream)
		{
			orientation = ReadOrientation(inputStream);
		}

		/// <summary>
		/// Only the orientation tag is read, so any other tag gives defaultValue, where Android's
		/// ExifInterface reads the other tags too.
		/// </summary>
		public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation.HasValue ? orientation.Value : defaultValue;

		/// <summary>The orientation tag (0x0112) of a JPEG's EXIF block, or null (PNG and other files have none).</summary>
		private static int? ReadOrientation(Stream stream)
		{
			var data = new MemoryStream();
			stream.CopyTo(data);
			var b = data.ToArray();
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
				return null;
			int i = 2;
			while (i + 4 < b.Length && b[i] == 0xFF)
			{
				int len = b[i + 2] << 8 | b[i + 3];
				if (b[i + 1] == 0xE1 && i + 10 < b.Length && b[i + 4] == 'E' && b[i + 5] == 'x' && b[i + 6] == 'i' && b[i + 7] == 'f')
					return ReadTiffOrientation(b, i + 10);
				i += 2 + len;
			}
			return null;
		}

		private static int? ReadTiffOrientation(byte[] b, int tiff)
		{
			if (tiff + 8 > b.Length)
				return null;
			bool little = b[tiff] == 'I';
			int U16(int at) => little ? b[at] | b[at + 1] << 8 : b[at] << 8 | b[at + 1];
			int U32(int at) => little ? b[at] | b[at + 1] << 8 | b[at + 2] << 16 | b[at + 3] << 24 : b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
			int ifd = tiff + U32(tiff + 4);
			if (ifd + 2 > b.Length)
				return null;
			int count = U16(ifd);
			for (int e = 0; e < count; e++)
			{
				int entry = ifd + 2 + e * 12;
				if (entry + 12 > b.Length)
					return null;
				if (U16(entry) == 0x0112)
					return U16(entry + 8);
			}
			return null;
		}
	}
}
