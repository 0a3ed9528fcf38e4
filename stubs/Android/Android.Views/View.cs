// Stand-in for Mono.Android (Xamarin.Android): Android.Views.View with real state (id, visibility, enabled, focus, click listeners).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = unchecked((int)0x80000000),
	}

	public interface IViewParent : IJavaObject
	{
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
	}

	/// <summary>A view: plain state, no drawing. Layout sizes are rough (see <see cref="OnMeasure"/>).</summary>
	public class View : Java.Lang.Object
	{
		private ViewStates visibility = ViewStates.Visible;
		private bool enabled = true;
		private IOnClickListener clickListener;
		private ViewGroup.LayoutParams layoutParameters;
		private bool clickable;
		private static int nextGeneratedId = 1;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr)
		{
			Context = context;
			if (attrs != null)
				ApplyAttributes(attrs);
		}

		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Context = (Context)StandInHost.TopActivity ?? StandInHost.Application;
		}

		/// <summary>Reads the layout attributes this view type knows (id, visibility, enabled, ...).</summary>
		internal virtual void ApplyAttributes(IAttributeSet attrs)
		{
			var id = attrs.GetAttributeValue(Util.XmlAttributeSet.AndroidNamespace, "id");
			if (id != null)
				Id = LayoutInflater.ResolveId(id);
			switch (Attr(attrs, "visibility"))
			{
				case "invisible": visibility = ViewStates.Invisible; break;
				case "gone": visibility = ViewStates.Gone; break;
			}
			if (Attr(attrs, "enabled") == "false") enabled = false;
			if (Attr(attrs, "clickable") is string c) clickable = c == "true";
			if (Attr(attrs, "longClickable") == "true") LongClickable = true;
			if (Attr(attrs, "focusable") is string f) Focusable = f == "true";
			if (Attr(attrs, "focusableInTouchMode") is string ft) FocusableInTouchMode = ft == "true";
			if (Attr(attrs, "contentDescription") is string cd) ContentDescription = LayoutInflater.ResolveText(cd);
			if (Attr(attrs, "tag") is string tag) Tag = LayoutInflater.ResolveText(tag);
			if (Attr(attrs, "background") is string bg) LayoutInflater.ApplyBackground(this, bg);
			if (Attr(attrs, "alpha") is string alpha && float.TryParse(alpha, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var a)) Alpha = a;
		}

		/// <summary>An android: attribute of a layout element, or null.</summary>
		internal static string Attr(IAttributeSet attrs, string name) => attrs.GetAttributeValue(Util.XmlAttributeSet.AndroidNamespace, name);

		public Context Context { get; }

		public Resources Resources => Context?.Resources ?? Resources.App;

		public int Id { get; set; } = -1;

		/// <summary>
		/// Ids here start at 0x00100001; Android's generated ids count up from 1.
		/// </summary>
		public static int GenerateViewId() => 0x00100000 + nextGeneratedId++;

		public Java.Lang.Object Tag { get; set; }

		private Dictionary<int, Java.Lang.Object> keyedTags;

		public void SetTag(int key, Java.Lang.Object tag) => (keyedTags ?? (keyedTags = new Dictionary<int, Java.Lang.Object>()))[key] = tag;

		public Java.Lang.Object GetTag(int key) => keyedTags != null && keyedTags.TryGetValue(key, out var t) ? t : null;

		public virtual ViewStates Visibility
		{
			get => visibility;
			set
			{
				if (visibility == value)
					return;
				visibility = value;
				OnVisibilityChanged(this, value);
			}
		}

		protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility)
		{
		}

		/// <summary>True when this view and all its parents are visible.</summary>
		public bool IsShown
		{
			// A visible view with no parent counts as shown here; Android returns false for a view
			// that is not attached to a window.
			get
			{
				for (View v = this; v != null; v = v.Parent as View)
					if (v.Visibility != ViewStates.Visible)
						return false;
				return true;
			}
		}

		public virtual bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}

		public bool Clickable
		{
			get => clickable;
			set => clickable = value;
		}

		public bool LongClickable { get; set; }

		public virtual bool Selected { get; set; }

		public bool Focusable { get; set; }

		public bool FocusableInTouchMode { get; set; }

		public string ContentDescription { get; set; }

		public float Alpha { get; set; } = 1f;

		public IViewParent Parent { get; internal set; }

		public View RootView
		{
			get
			{
				View v = this;
				while (v.Parent is View p)
					v = p;
				return v;
			}
		}

		public ViewGroup.LayoutParams LayoutParameters
		{
			get => layoutParameters;
			// Null is accepted here, unlike Android, which throws on null layout parameters.
			set
			{
				layoutParameters = value;
				RequestLayout();
			}
		}

		// --- background (recorded) ---

		/// <summary>The background as set last: a drawable (resource or color placeholder).</summary>
		public Drawable Background { get; private set; }

		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Drawable.FromResource(resid);

		// --- padding ---

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
		}

		// --- click and touch ---

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}

		private EventHandler click;

		public event EventHandler Click
		{
			add { click += value; clickable = true; }
			remove { click -= value; }
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public void SetOnClickListener(IOnClickListener l)
		{
			clickListener = l;
			if (l != null)
				clickable = true;
		}

		/// <summary>
		/// The listener is dropped in this stub, so no touch ever reaches it; Android keeps it and
		/// calls it for each touch event.
		/// </summary>
		public void SetOnTouchListener(IOnTouchListener l) { }

		/// <summary>Calls the click listeners, as a tap does. Returns true when one was called.</summary>
		public virtual bool PerformClick()
		{
			bool handled = false;
			if (clickListener != null)
			{
				clickListener.OnClick(this);
				handled = true;
			}
			if (click != null)
			{
				click(this, EventArgs.Empty);
				handled = true;
			}
			return handled;
		}

		// --- focus ---

		public bool IsFocused { get; private set; }

		public virtual bool HasFocus => IsFocused;

		/// <summary>Gives this view the focus of its window; the view that had it loses it.</summary>
		public bool RequestFocus()
		{
			// Focusable and FocusableInTouchMode are not checked in this stub; Android refuses
			// focus to a view that cannot take it.
			if (visibility != ViewStates.Visible || !enabled)
				return false;
			if (IsFocused)
				return true;
			var owner = FocusOwner;
			if (owner != null)
			{
				var previous = owner.FocusedView;
				owner.FocusedView = this;
				previous?.SetFocused(false);
			}
			SetFocused(true);
			return true;
		}

		public void ClearFocus()
		{
			if (!IsFocused)
				return;
			var owner = FocusOwner;
			if (owner != null && owner.FocusedView == this)
				owner.FocusedView = null;
			SetFocused(false);
		}

		private void SetFocused(bool focused)
		{
			IsFocused = focused;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
		}

		/// <summary>The window whose focus this view takes part in (activity or dialog).</summary>
		private IFocusOwner FocusOwner => (RootView as ViewGroup)?.WindowOwner;

		// --- lookup ---

		public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

		public T FindViewById<T>(int id) where T : View => CastView<T>(FindViewById(id), id);

		internal static T CastView<T>(View view, int id) where T : View
		{
			if (view == null)
				return null;
			if (view is T t)
				return t;
			throw new InvalidCastException($"View {ResourceTable.NameOf(id) ?? id.ToString()} is a {view.GetType().FullName}, not a {typeof(T).FullName}");
		}

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

		// --- window attachment ---

		public bool IsAttachedToWindow { get; private set; }

		public IBinder WindowToken => IsAttachedToWindow ? WindowTokenBinder.Instance : null;

		private sealed class WindowTokenBinder : Binder
		{
			public static readonly WindowTokenBinder Instance = new WindowTokenBinder();
		}

		internal virtual void DispatchAttachedToWindow()
		{
			if (IsAttachedToWindow)
				return;
			IsAttachedToWindow = true;
			OnAttachedToWindow();
		}

		internal virtual void DispatchDetachedFromWindow()
		{
			if (!IsAttachedToWindow)
				return;
			if (IsFocused)
				ClearFocus();
			IsAttachedToWindow = false;
			OnDetachedFromWindow();
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		// --- layout and drawing (sizes only) ---

		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public int Left { get; private set; }
		public int Top { get; private set; }

		/// <summary>
		/// Before any measure, this stub falls back to the layout width or the screen width, and
		/// Height to the layout height or 48dp; Android returns 0 until the view is laid out.
		/// </summary>
		public int Width => MeasuredWidth > 0 ? MeasuredWidth : ExplicitSize(layoutParameters?.Width, Resources.DisplayMetrics.WidthPixels);

		public int Height => MeasuredHeight > 0 ? MeasuredHeight : ExplicitSize(layoutParameters?.Height, DefaultHeight);

		private static int ExplicitSize(int? size, int fallback) => size.HasValue && size.Value >= 0 ? size.Value : fallback;

		/// <summary>A row height of 48dp, used where no size was measured or set.</summary>
		internal int DefaultHeight => (int)(48 * Resources.DisplayMetrics.Density);

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(DefaultSize(Resources.DisplayMetrics.WidthPixels, widthMeasureSpec), DefaultSize(DefaultHeight, heightMeasureSpec));
		}

		private static int DefaultSize(int size, int spec)
		{
			var mode = MeasureSpec.GetMode(spec);
			var specSize = MeasureSpec.GetSize(spec);
			if (mode == MeasureSpecMode.Exactly) return specSize;
			// AtMost takes the smaller of the two here. Android's default measure takes the spec
			// size for both AtMost and Exactly, and starts from the minimum size rather than the
			// screen width or 48dp.
			if (mode == MeasureSpecMode.AtMost) return Math.Min(size, specSize);
			return size;
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
		}

		/// <summary>
		/// Only left and top are kept, and true is always returned; Android stores all four edges
		/// and returns whether the frame changed.
		/// </summary>
		protected virtual bool SetFrame(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			return true;
		}

		/// <summary>
		/// RequestLayout and Invalidate do nothing here; Android schedules a layout pass or a
		/// redraw.
		/// </summary>
		public virtual void RequestLayout()
		{
		}

		public void Invalidate()
		{
		}

		public virtual void Draw(Canvas canvas)
		{
			OnDraw(canvas);
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		// --- saved state and posting ---

		public virtual IParcelable OnSaveInstanceState() => null;

		public virtual void OnRestoreInstanceState(IParcelable state)
		{
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			UiQueue.Post(action, TimeSpan.FromMilliseconds(delayMillis), this);
			return true;
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));

			public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
		}

		public override string ToString()
		{
			var name = Id > 0 ? ResourceTable.NameOf(Id) : null;
			return GetType().Name + (name != null ? "#" + name : string.Empty);
		}
	}

	/// <summary>A window (activity or dialog) that keeps which of its views has the focus.</summary>
	internal interface IFocusOwner
	{
		View FocusedView { get; set; }
	}
}
