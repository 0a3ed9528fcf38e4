// Stand-in for Mono.Android (Xamarin.Android): Android.Graphics.Drawables (blank placeholders that remember where they came from).
using System.Collections.Generic;
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
	/// <summary>A blank placeholder: it knows its resource id or color, bounds, size and tint.</summary>
	public class Drawable : Java.Lang.Object
	{
		public Drawable()
		{
		}

		internal static Drawable FromResource(int resId) => new Drawable { ResourceId = resId };

		/// <summary>The resource id it was loaded from, or 0.</summary>
		public int ResourceId { get; internal set; }

		/// <summary>The resource name (e.g. "ic_menu_save"), or the type of drawable.</summary>
		public virtual string Description => ResourceId != 0 ? ResourceTable.NameOf(ResourceId) ?? "0x" + ResourceId.ToString("x8") : GetType().Name;

		/// <summary>
		/// The base placeholder reports 48 by 48, where Android's base Drawable reports -1 for
		/// both.
		/// </summary>
		public virtual int IntrinsicWidth => 48;
		public virtual int IntrinsicHeight => 48;

		/// <summary>
		/// Bounds are dropped, so nothing can read them back, unlike Android, which keeps them for
		/// getBounds and drawing.
		/// </summary>
		public void SetBounds(int left, int top, int right, int bottom) { }

		public Color? ColorFilter { get; private set; }

		public Color? Tint { get; internal set; }

		/// <summary>
		/// Only the color is kept; the mode is ignored.
		/// </summary>
		public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;

		public void ClearColorFilter() => ColorFilter = null;

		public virtual void Draw(Canvas canvas)
		{
		}

		public Drawable Mutate() => this;

		public ConstantState GetConstantState() => new ConstantState(this);

		protected virtual Drawable Copy() => new Drawable { ResourceId = ResourceId };

		public class ConstantState : Java.Lang.Object
		{
			private readonly Drawable source;

			internal ConstantState(Drawable source)
			{
				this.source = source;
			}

			public Drawable NewDrawable()
			{
				var copy = source.Copy();
				copy.Tint = source.Tint;
				return copy;
			}
		}

		public override string ToString() => Description;
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap?.Width ?? 0;
		public override int IntrinsicHeight => Bitmap?.Height ?? 0;
		public override string Description => Bitmap == null ? "bitmap" : $"bitmap {Bitmap.Width}x{Bitmap.Height}";
		protected override Drawable Copy() => new BitmapDrawable(null, Bitmap);
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
		public override int IntrinsicWidth => -1;
		public override int IntrinsicHeight => -1;
		public override string Description => "color " + Color;
		protected override Drawable Copy() => new ColorDrawable(Color);
	}

	public class StateListDrawable : Drawable
	{
		private readonly List<KeyValuePair<int[], Drawable>> states = new List<KeyValuePair<int[], Drawable>>();

		public void AddState(int[] stateSet, Drawable drawable) => states.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable));

		public override string Description => "state list (" + states.Count + ")";
	}
}
