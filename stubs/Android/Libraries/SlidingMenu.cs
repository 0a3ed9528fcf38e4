// Stand-in for SlidingMenuSharp: a menu view beside the activity's content, shown or hidden.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace SlidingMenuSharp
{
	public enum MenuMode
	{
		Left = 0,
		Right = 1,
		LeftRight = 2,
	}

	public enum SlideStyle
	{
		Window = 0,
		Content = 1,
	}

	public enum TouchMode
	{
		Margin = 0,
		Fullscreen = 1,
		None = 2,
	}

	/// <summary>
	/// Attached to an activity it wraps the activity's content: its children are the content and the menu
	/// (the menu is Gone while hidden).
	/// </summary>
	public class SlidingMenu : RelativeLayout
	{
		private readonly FrameLayout content;
		private readonly FrameLayout menuFrame;

		public SlidingMenu(Context context) : base(context)
		{
			content = new FrameLayout(context);
			menuFrame = new FrameLayout(context) { Visibility = ViewStates.Gone };
			AddView(content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			AddView(menuFrame, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public MenuMode Mode { get; set; }
		public TouchMode TouchModeAbove { get; set; }
		public int BehindOffset { get; set; }
		public int ShadowWidth { get; set; }
		public int ShadowDrawableRes { get; set; }
		public bool IsSlidingEnabled { get; set; } = true;

		public bool IsMenuShowing => menuFrame.Visibility == ViewStates.Visible;

		/// <summary>
		/// The slideStyle argument is ignored, and the content views are always moved into this
		/// layout. The library wraps the whole window decor for SlideStyle.Window.
		/// </summary>
		public void AttachToActivity(Activity activity, SlideStyle slideStyle)
		{
			if (Parent != null)
				throw new InvalidOperationException("This SlidingMenu appears to already be attached");
			var root = (ViewGroup)activity.ContentRoot;
			var children = new View[root.ChildCount];
			for (int i = 0; i < children.Length; i++)
				children[i] = root.GetChildAt(i);
			root.RemoveAllViews();
			foreach (var child in children)
				content.AddView(child);
			root.AddView(this, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public void SetMenu(int layoutResId)
		{
			menuFrame.RemoveAllViews();
			LayoutInflater.From(Context).Inflate(layoutResId, menuFrame, true);
		}

		/// <summary>
		/// The animate argument is ignored here, and the menu simply becomes visible. The library
		/// slides the content aside when animate is true.
		/// </summary>
		public void ShowMenu(bool animate)
		{
			if (IsMenuShowing)
				return;
			menuFrame.Visibility = ViewStates.Visible;
		}

		public void ShowContent(bool animate)
		{
			if (!IsMenuShowing)
				return;
			menuFrame.Visibility = ViewStates.Gone;
		}

		public void Toggle(bool animate)
		{
			if (IsMenuShowing)
				ShowContent(animate);
			else
				ShowMenu(animate);
		}
	}
}
