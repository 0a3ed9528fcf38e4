// Stand-in for Mono.Android (Xamarin.Android): Android.Graphics (bitmaps as sized placeholders, canvas, matrix, typefaces).
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
	/// <summary>A bitmap is a placeholder with a size; compressing it writes a plain PNG of that size.</summary>
	public class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat
		{
			Jpeg,
			Png,
			Webp,
		}

		public enum Config
		{
			Alpha8,
			Rgb565,
			Argb4444,
			Argb8888,
		}

		internal Bitmap(int width, int height)
		{
			Width = Math.Max(1, width);
			Height = Math.Max(1, height);
		}

		public int Width { get; }

		public int Height { get; }

		/// <summary>
		/// Config is ignored, and the constructor turns a width or height below 1 into 1, where
		/// Android throws IllegalArgumentException for sizes that are not positive.
		/// </summary>
		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

		/// <summary>
		/// Source, x, y and filter are ignored, and the result is a blank placeholder of width by
		/// height. Its sides are swapped when the total rotation is an odd multiple of 90 degrees,
		/// so 400x300 turned by 90 or -270 gives 300x400. Android instead draws the source and
		/// grows the bitmap to fit other angles.
		/// </summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			bool turned = m != null && Math.Abs(m.Degrees % 180f) == 90f;
			return turned ? new Bitmap(height, width) : new Bitmap(width, height);
		}

		/// <summary>
		/// Format and quality are ignored: a flat light-gray PNG of the bitmap's size is always
		/// written and true is returned, where Android encodes the pixels in the asked format.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			ImageFiles.WritePng(stream, Width, Height);
			return true;
		}
	}

	/// <summary>What <see cref="BitmapExtensions.GetBitmapInfo"/> reports.</summary>
	public struct AndroidBitmapInfo
	{
		public uint Width;
		public uint Height;
	}

	public static class BitmapExtensions
	{
		public static AndroidBitmapInfo GetBitmapInfo(this Bitmap bitmap) =>
			new AndroidBitmapInfo { Width = (uint)bitmap.Width, Height = (uint)bitmap.Height };
	}

	/// <summary>Reads the size of PNG, JPEG, GIF and BMP images.</summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName))
				return null;
			using (var stream = File.OpenRead(pathName))
				return DecodeStream(stream, null, opts);
		}

		public static Bitmap DecodeStream(Stream input, Rect outPadding, Options opts)
		{
			// Only the header is read for a size and no pixels are decoded. Streams that are not
			// PNG, GIF, BMP or JPEG, WebP among them, give null, where Android decodes WebP.
			var size = ImageFiles.ReadSize(input);
			if (size == null)
			{
				if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; }
				return null;
			}
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			int w = (size.Value.Width + sample - 1) / sample, h = (size.Value.Height + sample - 1) / sample;
			if (opts != null)
			{
				opts.OutWidth = opts.InJustDecodeBounds ? size.Value.Width : w;
				opts.OutHeight = opts.InJustDecodeBounds ? size.Value.Height : h;
				if (opts.InJustDecodeBounds)
					return null;
			}
			return new Bitmap(w, h);
		}
	}

	internal static class ImageFiles
	{
		public static (int Width, int Height)? ReadSize(Stream input)
		{
			var head = new byte[32];
			int n = input.Read(head, 0, head.Length);
			if (n >= 24 && head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
				return (BigEndian(head, 16), BigEndian(head, 20));
			if (n >= 10 && head[0] == 'G' && head[1] == 'I' && head[2] == 'F')
				return (head[6] | head[7] << 8, head[8] | head[9] << 8);
			if (n >= 26 && head[0] == 'B' && head[1] == 'M')
				return (BitConverter.ToInt32(head, 18), Math.Abs(BitConverter.ToInt32(head, 22)));
			if (n >= 4 && head[0] == 0xFF && head[1] == 0xD8)
				return ReadJpegSize(head, n, input);
			return null;
		}

		private static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

		private static (int, int)? ReadJpegSize(byte[] head, int n, Stream input)
		{
			var all = new MemoryStream();
			all.Write(head, 0, n);
			input.CopyTo(all);
			var b = all.ToArray();
			int i = 2;
			while (i + 9 < b.Length)
			{
				if (b[i] != 0xFF) { i++; continue; }
				byte marker = b[i + 1];
				if (marker == 0xFF) { i++; continue; }
				int len = b[i + 2] << 8 | b[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
				i += 2 + len;
			}
			return null;
		}

		/// <summary>Writes a plain light-gray RGB PNG of the given size.</summary>
		public static void WritePng(Stream output, int width, int height)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 3];
				for (int i = 1; i < row.Length; i++)
					row[i] = 0xD0;
				for (int y = 0; y < height; y++)
					z.Write(row, 0, row.Length);
			}
			output.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			PutBigEndian(ihdr, 0, width);
			PutBigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			WriteChunk(output, "IHDR", ihdr);
			WriteChunk(output, "IDAT", raw.ToArray());
			WriteChunk(output, "IEND", Array.Empty<byte>());
		}

		private static void PutBigEndian(byte[] b, int i, int v)
		{
			b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
		}

		private static void WriteChunk(Stream output, string type, byte[] data)
		{
			var len = new byte[4];
			PutBigEndian(len, 0, data.Length);
			output.Write(len, 0, 4);
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
				body[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			output.Write(body, 0, body.Length);
			var crc = new byte[4];
			PutBigEndian(crc, 0, (int)Crc32(body));
			output.Write(crc, 0, 4);
		}

		private static uint[] crcTable;

		private static uint Crc32(byte[] data)
		{
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (var b in data)
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class Rect : Java.Lang.Object
	{
		public Rect()
		{
		}

		public Rect(int left, int top, int right, int bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}

	/// <summary>Keeps the total rotation, which is all bitmap creation needs.</summary>
	public class Matrix : Java.Lang.Object
	{
		public float Degrees { get; private set; }

		public bool PostRotate(float degrees) { Degrees += degrees; return true; }

		public bool PreRotate(float degrees) { Degrees += degrees; return true; }
	}

	/// <summary>Drawing is not rendered; a canvas only keeps its size and state depth.</summary>
	public class Canvas : Java.Lang.Object
	{
		private int saveCount;

		public Canvas()
		{
		}

		public Canvas(Bitmap bitmap)
		{
			Width = bitmap.Width;
			Height = bitmap.Height;
		}

		public int Width { get; }
		public int Height { get; }
		public int Save() => ++saveCount;
		public void Restore() { if (saveCount > 0) saveCount--; }
		public void Rotate(float degrees) { }
		public void Rotate(float degrees, float px, float py) { }
		public void Translate(float dx, float dy) { }
		public bool ClipRect(float left, float top, float right, float bottom, Region.Op op) => true;
	}

	public class Region : Java.Lang.Object
	{
		public enum Op
		{
			Difference,
			Intersect,
			Union,
			Xor,
			ReverseDifference,
			Replace,
		}
	}

	public class PorterDuff : Java.Lang.Object
	{
		public enum Mode
		{
			Clear,
			Src,
			Dst,
			SrcOver,
			DstOver,
			SrcIn,
			DstIn,
			SrcOut,
			DstOut,
			SrcAtop,
			DstAtop,
			Xor,
			Darken,
			Lighten,
			Multiply,
			Screen,
			Add,
			Overlay,
		}
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 0x1,
		StrikeThruText = 0x10,
		UnderlineText = 0x8,
		FakeBoldText = 0x20,
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class Typeface : Java.Lang.Object
	{
		private Typeface(string family, TypefaceStyle style)
		{
			Family = family;
			Style = style;
		}

		public string Family { get; }
		public TypefaceStyle Style { get; }

		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);

		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family ?? "sans-serif", style);
	}
}
