/*
 * Shows an inspection task list as swipeable pages with a tab indicator, one page per view model
 * section. The pager adapter reads sections live from the view model, and a property listener on
 * "Sections" reacts when that collection changes. Swiping to a new page runs the view model's
 * SelectSection command once per change of page. On start, the pager opens at the first section
 * named ApplyAllTitle.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.ViewPager.Widget;
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Droid.Fragging;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentStatePagerAdapter = AndroidX.Fragment.App.FragmentStatePagerAdapter;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
    [Activity(
        Label = "Inspection Task List",
        Theme = "@style/Theme.PageIndicatorDefaults",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait
    )]

    public class MyWorksInspectionTaskList : BaseInspectionViewPager
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            CollectionPager = FindViewById<ViewPager>(Resource.Id.collectionPager);
            // The adapter is stored in CollectionPagerAdapter as well as set on the pager.
            CollectionPager.Adapter = (CollectionPagerAdapter = new PagerAdapter(SupportFragmentManager, this));

            CollectionPager.SetOnTouchListener(this);
                    
            PageIndicator = FindViewById<TabPageIndicator>(Resource.Id.pageIndicator);
            PageIndicator.SetViewPager(CollectionPager);
            PageIndicator.SetOnPageChangeListener(this);
                    
            // Keeps the subscription so CollectionChangedEventHandler runs whenever the view model
            // raises a change for "Sections".
            CollectionSubscription = new MvxPropertyChangedListener(ViewModel).Listen("Sections", CollectionChangedEventHandler);
                        
            // Counts the sections before the first one named ApplyAllTitle. For sections [A, B,
            // ApplyAll, C], nextIndex is 2. If no section matches, it equals the total section
            // count.
            var nextIndex = ViewModel.Sections.TakeWhile(section => !section.Name.Equals(ViewModel.ApplyAllTitle)).Count();
            PageIndicator.CurrentItem = nextIndex;
        }
        protected override string Title => ViewModel.Title;

        protected override int LayoutResourceID => Resource.Layout.inspection_task_list;

        protected override bool ShowMenuButton => false;

        /// <summary>
        /// Narrows the base ViewModel to InspectionTaskListViewModel. The cast throws if a
        /// different view model type was set.
        /// </summary>
        public new InspectionTaskListViewModel ViewModel
        {
            get
            {
                return (InspectionTaskListViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        public override void OnPageSelected(int position)
        {
            // Positions outside the current sections are ignored.
            if (ViewModel.Sections != null && position >= 0 && position < ViewModel.Sections.Count())
            {
                // Comparing with PreviousItem keeps a repeated selection of the same page from
                // running SelectSection again.
                if (position != PreviousItem)
                {
                    var selected = ViewModel.Sections.ElementAt(position);
                    ViewModel.SelectSection.Execute(selected);

                    PreviousItem = position;
                }
            }
        }

        /// <summary>
        /// Page count and titles come from the view model's Sections, read fresh on each call.
        /// </summary>
        private class PagerAdapter : FragmentStatePagerAdapter
        {
            protected readonly MyWorksInspectionTaskList PagerActivity;

            protected InspectionTaskListViewModel ViewModel => PagerActivity.ViewModel;

            protected System.Collections.Generic.IEnumerable<GenericListView> Floors => ViewModel.Sections;

            public PagerAdapter (FragmentManager fm, MyWorksInspectionTaskList pagerActivity) : base (fm)
            {
                PagerActivity = pagerActivity;
            }

            public override int Count
            {
                get
                {
                    if (Floors != null)
                        return Floors.Count ();
                    return 0;
                }
            }

            public override Fragment GetItem(int position)
            {
                // Every page gets a fragment built from the same view model and layout, whatever
                // the position.
                return ViewPagerFragment.FragmentFactory(ViewModel, Resource.Layout.inspection_task_list_fragment);
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                var floorName = string.Empty;
                // Out-of-range positions get an empty title instead of throwing.
                if (position >= 0 && position < Count)
                {
                    floorName = PagerActivity.ViewModel.Sections.ElementAt (position).Name;
                }
                return new Java.Lang.String(floorName);
            }           
        }

    }
}
