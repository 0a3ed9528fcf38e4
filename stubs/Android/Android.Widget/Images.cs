// Stand-in for Mono.Android (Xamarin.Android): Android.Widget.ImageView and ImageButton (the image shown is recorded).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public enum ScaleType
		{
			Matrix,
			FitXy,
			FitStart,
			FitCenter,
			FitEnd,
			Center,
			CenterCrop,
			CenterInside,
		}

		public ImageView(Context context) : base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		internal override void ApplyAttributes(IAttributeSet attrs)
		{
			base.ApplyAttributes(attrs);
			var src = Attr(attrs, "src");
			if (src != null && src.StartsWith("@"))
			{
				var (kind, name) = Content.Res.ResourceTable.SplitReference(src);
				Drawable = Drawable.FromResource(Content.Res.ResourceTable.IdOf(kind, name));
			}
		}

		/// <summary>The image shown: a resource, bitmap or drawable placeholder.</summary>
		public Drawable Drawable { get; private set; }

		public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Drawable.FromResource(resId);

		public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);

		public Color? ColorFilter { get; private set; }

		public void SetColorFilter(Color color) => ColorFilter = color;

		/// <summary>
		/// The blend mode is ignored here and only the color is recorded, unlike Android, which
		/// applies the color with that PorterDuff mode.
		/// </summary>
		public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;

		public void ClearColorFilter() => ColorFilter = null;

		public ScaleType Scale { get; private set; } = ScaleType.FitCenter;

		public void SetScaleType(ScaleType scaleType) => Scale = scaleType;

		public override string ToString() => base.ToString() + (Drawable != null ? " [" + Drawable.Description + "]" : string.Empty);
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
			Clickable = true;
			Focusable = true;
		}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
			Focusable = true;
		}
	}

	public class ProgressBar : View
	{
		private int progress;
		private int max = 100;

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		internal override void ApplyAttributes(IAttributeSet attrs)
		{
			base.ApplyAttributes(attrs);
			if (int.TryParse(Attr(attrs, "max"), out var m)) max = m;
			if (int.TryParse(Attr(attrs, "progress"), out var p)) progress = p;
			if (Attr(attrs, "indeterminate") == "true") Indeterminate = true;
		}

		public bool Indeterminate { get; set; }

		public int Max
		{
			get => max;
			set
			{
				max = Math.Max(0, value);
				if (progress > max)
					Progress = max;
			}
		}

		public virtual int Progress
		{
			get => progress;
			set => SetProgress(value, false);
		}

		internal void SetProgress(int value, bool fromUser)
		{
			value = Math.Max(0, Math.Min(max, value));
			if (value == progress)
				return;
			progress = value;
			OnProgressChanged(fromUser);
		}

		internal virtual void OnProgressChanged(bool fromUser)
		{
		}

		public override string ToString() => base.ToString() + (Indeterminate ? " (busy)" : $" {progress}/{max}");
	}

	public abstract class AbsSeekBar : ProgressBar
	{
		protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class SeekBar : AbsSeekBar
	{
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		internal override void OnProgressChanged(bool fromUser) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
	}
}
