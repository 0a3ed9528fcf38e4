// Stand-in for the ViewPagerIndicator library (DK.Ostebaronen.Droid.ViewPagerIndicator): tabs for a view pager's pages.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
	public interface IPageIndicator : ViewPager.IOnPageChangeListener
	{
		void SetViewPager(ViewPager view);
		int CurrentItem { set; }
		void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
		void NotifyDataSetChanged();
	}
}

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
	/// <summary>One tab (a text view with the page title) per page; a tap on a tab selects its page.</summary>
	public class TabPageIndicator : HorizontalScrollView, IPageIndicator
	{
		private readonly LinearLayout tabs;
		private ViewPager pager;
		private ViewPager.IOnPageChangeListener listener;
		private int selected;

		public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			tabs = new LinearLayout(context);
			AddView(tabs);
		}

		public void SetViewPager(ViewPager view)
		{
			if (pager == view)
				return;
			if (view.Adapter == null)
				throw new InvalidOperationException("ViewPager does not have adapter instance.");
			pager?.RemoveOnPageChangeListener(this);
			pager = view;
			pager.AddOnPageChangeListener(this);
			NotifyDataSetChanged();
		}

		/// <summary>
		/// The library also scrolls the strip to the chosen tab; this setter does not scroll.
		/// </summary>
		public int CurrentItem
		{
			set
			{
				if (pager == null)
					throw new InvalidOperationException("ViewPager has not been bound.");
				selected = value;
				pager.CurrentItem = value;
				MarkSelected();
			}
		}

		public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener) => this.listener = listener;

		/// <summary>
		/// The library ends by setting its current item, which also moves the pager; this only
		/// marks the tab and leaves the pager's page as it is.
		/// </summary>
		public void NotifyDataSetChanged()
		{
			tabs.RemoveAllViews();
			var adapter = pager?.Adapter;
			if (adapter == null)
				return;
			for (int i = 0; i < adapter.Count; i++)
			{
				int index = i;
				var tab = new TextView(Context) { Text = adapter.GetPageTitleFormatted(i)?.ToString() ?? string.Empty, Focusable = true };
				tab.Click += (s, e) => CurrentItem = index;
				tabs.AddView(tab);
			}
			if (selected >= adapter.Count)
				selected = Math.Max(0, adapter.Count - 1);
			MarkSelected();
		}

		private void MarkSelected()
		{
			for (int i = 0; i < tabs.ChildCount; i++)
				tabs.GetChildAt(i).Selected = i == selected;
		}

		public void OnPageScrollStateChanged(int state) => listener?.OnPageScrollStateChanged(state);

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) => listener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);

		public void OnPageSelected(int position)
		{
			selected = position;
			MarkSelected();
			listener?.OnPageSelected(position);
		}
	}
}
