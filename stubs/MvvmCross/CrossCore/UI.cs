// Stand-in for MvvmCross 3 (Cirrious) CrossCore.UI: the platform-neutral colour value.
using System;

namespace Cirrious.CrossCore.UI
{
	public class MvxColor
	{
		public MvxColor(int red, int green, int blue, int alpha = 255)
		{
			ARGB = ((alpha & 0xFF) << 24) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF);
		}

		public int ARGB { get; private set; }

		public int A { get { return (ARGB >> 24) & 0xFF; } }
		public int R { get { return (ARGB >> 16) & 0xFF; } }
		public int G { get { return (ARGB >> 8) & 0xFF; } }
		public int B { get { return ARGB & 0xFF; } }

		public override bool Equals(object obj)
		{
			var other = obj as MvxColor;
			return other != null && other.ARGB == ARGB;
		}

		public override int GetHashCode()
		{
			return ARGB;
		}

		public override string ToString()
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
		}
	}

	public static class MvxColors
	{
		/// <summary>
		/// Only White is defined here; MvvmCross's MvxColors also lists many other named colours.
		/// </summary>
		public static readonly MvxColor White = new MvxColor(255, 255, 255);
	}
}
