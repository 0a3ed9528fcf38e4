// Stand-in for Mono.Android (Xamarin.Android): Android.Views.ViewGroup and its layout parameters.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum DescendantFocusability
	{
		BeforeDescendants = 0x20000,
		AfterDescendants = 0x40000,
		BlockDescendants = 0x60000,
	}

	/// <summary>A view with children, kept in order.</summary>
	public class ViewGroup : View, IViewParent
	{
		private readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>Set on the root view of an activity or dialog window.</summary>
		internal IFocusOwner WindowOwner { get; set; }

		/// <summary>
		/// Only stored; RequestFocus never reads it in this stub, whereas Android uses it to choose
		/// between the group and its descendants.
		/// </summary>
		public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

		public int ChildCount => children.Count;

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public int IndexOfChild(View child) => children.IndexOf(child);

		/// <summary>The children, in order.</summary>
		public IReadOnlyList<View> Children => children;

		public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams());

		public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			if (child.Parent != null)
				throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
			if (@params != null)
				child.LayoutParameters = @params;
			if (index < 0 || index > children.Count)
				children.Add(child);
			else
				children.Insert(index, child);
			child.Parent = this;
			if (IsAttachedToWindow)
				child.DispatchAttachedToWindow();
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		/// <summary>The layout parameters a child of this group gets from a layout file.</summary>
		internal virtual LayoutParams GenerateLayoutParams(int width, int height, IAttributeSet attrs)
		{
			var p = new MarginLayoutParams(width, height);
			p.ReadMargins(attrs, Resources.DisplayMetrics);
			return p;
		}

		public virtual void RemoveView(View view)
		{
			int index = children.IndexOf(view);
			if (index >= 0)
				RemoveViewAt(index);
		}

		public virtual void RemoveViewAt(int index)
		{
			var child = children[index];
			children.RemoveAt(index);
			child.Parent = null;
			if (child.IsAttachedToWindow)
				child.DispatchDetachedFromWindow();
		}

		public virtual void RemoveViews(int start, int count)
		{
			for (int i = start + count - 1; i >= start; i--)
				if (i < children.Count)
					RemoveViewAt(i);
		}

		public virtual void RemoveAllViews()
		{
			for (int i = children.Count - 1; i >= 0; i--)
				RemoveViewAt(i);
		}

		/// <summary>
		/// Does nothing in this stub; Android passes the request up to the parent.
		/// </summary>
		public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
		{
		}

		public View FocusedChild
		{
			get
			{
				foreach (var c in children)
					if (c.IsFocused || (c is ViewGroup g && g.FocusedChild != null))
						return c;
				return null;
			}
		}

		public override bool HasFocus => IsFocused || FocusedChild != null;

		protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
		{
			if (child.Visibility == ViewStates.Visible)
				child.Draw(canvas);
			return true;
		}

		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
			foreach (var c in children.ToArray())
				DrawChild(canvas, c, 0);
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var c in children)
			{
				var found = c.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void DispatchAttachedToWindow()
		{
			base.DispatchAttachedToWindow();
			foreach (var c in children.ToArray())
				c.DispatchAttachedToWindow();
		}

		internal override void DispatchDetachedFromWindow()
		{
			foreach (var c in children.ToArray())
				c.DispatchDetachedFromWindow();
			base.DispatchDetachedFromWindow();
		}

		/// <summary>
		/// Children are stacked top to bottom and their heights summed, with padding and margins
		/// ignored. Android's ViewGroup keeps View's default measure and leaves measuring children
		/// to each layout subclass.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int height = 0;
			foreach (var c in children)
			{
				if (c.Visibility == ViewStates.Gone)
					continue;
				c.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
				height += c.MeasuredHeight;
			}
			var width = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? Resources.DisplayMetrics.WidthPixels : MeasureSpec.GetSize(widthMeasureSpec);
			SetMeasuredDimension(width, MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(heightMeasureSpec) : height);
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }

			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
			}

			internal void ReadMargins(IAttributeSet attrs, DisplayMetrics metrics)
			{
				int Px(string name) => (int)(Content.Res.ResourceTable.ParseDimension(Attr(attrs, name), metrics) ?? 0);
				if (Attr(attrs, "layout_margin") != null)
				{
					var all = Px("layout_margin");
					SetMargins(all, all, all, all);
				}
				if (Attr(attrs, "layout_marginLeft") != null) LeftMargin = Px("layout_marginLeft");
				if (Attr(attrs, "layout_marginTop") != null) TopMargin = Px("layout_marginTop");
				if (Attr(attrs, "layout_marginRight") != null) RightMargin = Px("layout_marginRight");
				if (Attr(attrs, "layout_marginBottom") != null) BottomMargin = Px("layout_marginBottom");
			}
		}
	}
}
