/*
 * Abstract base for inspection screens that page through a collection with a ViewPager and a page
 * indicator, adding page-change and touch listener hooks to the shared inspection activity.
 * Subclasses implement OnPageSelected, and CollectionChangedEventHandler refreshes both the
 * adapter and the indicator when the collection reports a change.
 */
using System;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
    public abstract class BaseInspectionViewPager : BaseInspectionFragmentActivity, ViewPager.IOnPageChangeListener, View.IOnTouchListener
    {
        protected FragmentStatePagerAdapter CollectionPagerAdapter;
        public ViewPager CollectionPager;
        public IPageIndicator PageIndicator;
        protected IDisposable CollectionSubscription;

        protected int PreviousItem = -1;

        public abstract void OnPageSelected(int position);

        protected void CollectionChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Both must be notified, or the indicator would show a page count that no longer
            // matches the adapter.
            CollectionPagerAdapter.NotifyDataSetChanged();
            PageIndicator.NotifyDataSetChanged();
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Returning true consumes every touch event sent to this listener.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Listeners are cleared while disposing, so the indicator and the pager stop
                // referring to this activity.
                PageIndicator.SetOnPageChangeListener(null);
                CollectionPager.SetOnTouchListener(null);
            }
            base.Dispose(disposing);
        }
    }
}
