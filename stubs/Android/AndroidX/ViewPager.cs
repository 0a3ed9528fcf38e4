// Stand-in for Xamarin.AndroidX.ViewPager: ViewPager and PagerAdapter (the current page only is built).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		public abstract int Count { get; }

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method InstantiateItem was not overridden");

		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method DestroyItem was not overridden");

		public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in observers.ToArray())
				o.OnChanged();
		}

		public virtual void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);

		public virtual void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
	}

	/// <summary>Shows one page of its adapter; changing CurrentItem (or a swipe by the host) moves between pages.</summary>
	public class ViewPager : ViewGroup
	{
		private PagerAdapter adapter;
		private readonly Observer observer;
		private readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
		private int current;
		private int shownPosition = -1;
		private Java.Lang.Object shownObject;
		private bool populateQueued;

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			observer = new Observer(this);
		}

		private sealed class Observer : DataSetObserver
		{
			private readonly ViewPager pager;

			public Observer(ViewPager pager)
			{
				this.pager = pager;
			}

			public override void OnChanged() => pager.DataChanged();
		}

		public interface IOnPageChangeListener : IJavaObject
		{
			void OnPageScrollStateChanged(int state);
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
		}

		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				if (adapter != null)
				{
					adapter.UnregisterDataSetObserver(observer);
					DestroyShown();
				}
				adapter = value;
				current = 0;
				if (adapter != null)
				{
					adapter.RegisterDataSetObserver(observer);
					QueuePopulate();
				}
			}
		}

		public int CurrentItem
		{
			get => current;
			set => SetCurrentItem(value, true);
		}

		/// <summary>
		/// The smoothScroll argument is ignored: the page changes at once, and listeners get no
		/// OnPageScrolled or scroll-state calls as they would in AndroidX.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count == 0)
				return;
			item = Math.Max(0, Math.Min(adapter.Count - 1, item));
			if (item == current && shownObject != null)
				return;
			current = item;
			Populate();
			foreach (var l in listeners.ToArray())
				l.OnPageSelected(item);
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

		public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);

		private void DataChanged()
		{
			if (adapter == null)
				return;
			if (shownObject != null && adapter.GetItemPosition(shownObject) == PagerAdapter.PositionNone)
				DestroyShown();
			if (current >= adapter.Count)
				current = Math.Max(0, adapter.Count - 1);
			QueuePopulate();
		}

		private void QueuePopulate()
		{
			if (populateQueued)
				return;
			populateQueued = true;
			UiQueue.Post(() =>
			{
				populateQueued = false;
				Populate();
			}, TimeSpan.Zero, this);
		}

		private void DestroyShown()
		{
			if (shownObject == null)
				return;
			adapter.DestroyItem(this, shownPosition, shownObject);
			shownObject = null;
			shownPosition = -1;
		}

		/// <summary>Builds the current page (and drops the one shown before).</summary>
		public void Populate()
		{
			populateQueued = false;
			if (adapter == null || adapter.Count == 0)
			{
				if (adapter != null)
					DestroyShown();
				return;
			}
			if (shownObject != null && shownPosition == current)
				return;
			DestroyShown();
			// Only the current page exists at any time, while AndroidX's ViewPager by default also
			// keeps one page on each side, as its offscreen page limit.
			shownObject = adapter.InstantiateItem(this, current);
			shownPosition = current;
		}
	}
}
