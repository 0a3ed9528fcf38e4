// Stand-in for Mono.Android (Xamarin.Android): Android.Graphics.Color.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	/// <summary>An ARGB color.</summary>
	public struct Color : IEquatable<Color>
	{
		private readonly uint argb;

		public Color(int argb)
		{
			this.argb = unchecked((uint)argb);
		}

		public Color(int r, int g, int b) : this(r, g, b, 255)
		{
		}

		public Color(int r, int g, int b, int a)
		{
			argb = ((uint)(a & 0xff) << 24) | ((uint)(r & 0xff) << 16) | ((uint)(g & 0xff) << 8) | (uint)(b & 0xff);
		}

		public int ToArgb() => unchecked((int)argb);

		public static implicit operator int(Color color) => color.ToArgb();

		public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);


		/// <summary>Parses "#RRGGBB", "#AARRGGBB" or a color name ("red", "gray", ...).</summary>
		public static Color ParseColor(string colorString)
		{
			var argb = Android.Content.Res.ResourceTable.ParseColor(colorString);
			// An unknown string throws System.ArgumentException here; the Xamarin binding raises
			// Java.Lang.IllegalArgumentException, which does not derive from ArgumentException.
			if (argb == null || colorString.StartsWith("@"))
				throw new ArgumentException("Unknown color: " + colorString);
			return new Color(argb.Value);
		}

		public static Color Black => new Color(unchecked((int)0xff000000));
		public static Color White => new Color(unchecked((int)0xffffffff));
		public static Color Red => new Color(unchecked((int)0xffff0000));
		public static Color Green => new Color(unchecked((int)0xff00ff00));
		public static Color Blue => new Color(unchecked((int)0xff0000ff));
		public static Color Gray => new Color(unchecked((int)0xff888888));
		public static Color DarkGray => new Color(unchecked((int)0xff444444));
		public static Color LightGray => new Color(unchecked((int)0xffcccccc));
		public static Color Transparent => new Color(0);

		private static readonly Dictionary<string, Color> names = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
		{
			["black"] = Black, ["white"] = White, ["red"] = Red, ["green"] = Green, ["blue"] = Blue,
			["gray"] = Gray, ["grey"] = Gray, ["darkgray"] = DarkGray, ["lightgray"] = LightGray, ["transparent"] = Transparent,
		};

		internal static Color? Named(string name) => name != null && names.TryGetValue(name, out var c) ? c : (Color?)null;

		public bool Equals(Color other) => argb == other.argb;

		public override bool Equals(object obj) => obj is Color c && Equals(c);

		public override int GetHashCode() => (int)argb;

		public override string ToString() => "#" + argb.ToString("X8");
	}
}
