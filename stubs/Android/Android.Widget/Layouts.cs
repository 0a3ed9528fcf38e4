// Stand-in for Mono.Android (Xamarin.Android): Android.Widget layouts (Linear, Relative, Frame, Scroll, Table).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		internal override void ApplyAttributes(IAttributeSet attrs)
		{
			base.ApplyAttributes(attrs);
			if (Attr(attrs, "orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		public Orientation Orientation { get; set; } = Orientation.Horizontal;

		/// <summary>
		/// This stub always gives wrap-content for both sides, unlike Android's LinearLayout, whose
		/// default width is match-parent when the orientation is vertical.
		/// </summary>
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height, IAttributeSet attrs)
		{
			var p = new LayoutParams(width, height);
			p.ReadMargins(attrs, Resources.DisplayMetrics);
			if (float.TryParse(Attr(attrs, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var w))
				p.Weight = w;
			return p;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(int width, int height, float weight) : base(width, height)
			{
				Weight = weight;
			}

			public float Weight { get; set; }
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignBaseline = 4,
		AlignLeft = 5,
		AlignTop = 6,
		AlignRight = 7,
		AlignBottom = 8,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height, IAttributeSet attrs)
		{
			var p = new LayoutParams(width, height);
			p.ReadMargins(attrs, Resources.DisplayMetrics);
			return p;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			private readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();

			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int ScrollX { get; private set; }

		public int ScrollY { get; private set; }

		/// <summary>
		/// Any offset is recorded as given here, unlike Android's ScrollView, which clamps the
		/// scroll to the size of its child.
		/// </summary>
		public void ScrollTo(int x, int y)
		{
			ScrollX = x;
			ScrollY = y;
		}

		/// <summary>
		/// This stub jumps at once to the offset, unlike Android, which animates the scroll.
		/// </summary>
		public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Vertical;
		}
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context)
		{
		}
	}
}
