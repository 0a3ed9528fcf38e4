/*
 * List screen for inspections that require correction, built on the shared base. It attaches an
 * empty-result text view to the list and records a screen view with the analytics tracker on every
 * resume. While resumed, it listens for InspectionFilterMessage and closes the sliding menu when
 * one arrives. Going offline also shows a warning that the overview is disabled.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using AS.Google.Analytics.Droid;
using Mellatra.Core;
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.ViewModels.Inspection.Overview;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Android.Activities.Inspections.Overview
{
    [Activity(Label = "Requires Correction List", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    public class PendingRequiresCorrectionTask : BaseInspectionFragmentActivity
    {
        public new RequiresCorrectionPendingTaskListVM ViewModel
        {
            get { return (RequiresCorrectionPendingTaskListVM)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Held only between OnResume and OnPause.
        /// </summary>
        private MvxSubscriptionToken filterMenuToken;


        protected override string Title
        {
            get { return this["inspection_requires_correction"].ToUpper(); }
        }

        protected override int LayoutResourceID => Resource.Layout.PendingRequiresCorrectionTask;


        /// <summary>
        /// Setup the screen. All the initializing things should be put here
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            var requiresCorrectionList = this.FindViewById<MvxListView>(Resource.Id.requiresCorrectionList);
            // The list shows text_no_result in its place whenever it has no items.
            requiresCorrectionList.EmptyView = this.FindViewById<TextView>(Resource.Id.text_no_result);
            
        }

        protected override void OnResume()
        {
            // Recorded before base.OnResume, once per resume, together with the current online
            // state.
            TrackScreenName();
            base.OnResume();
            // A filter message closes the menu, so applying a filter brings the user back to the
            // list.
            this.filterMenuToken = this.Messenger.Subscribe<InspectionFilterMessage>(DeliveryAction);
        }

        private void TrackScreenName()
        {
            GoogleAnalyticsTracker.GetInstance("UA-00000000-0", 10).TrackScreenView("PI Requires Correction List", AppGlobal.IsOnline());
        }

        protected override void OnPause()
        {
            // Unsubscribes after base.OnPause and clears the token, so a later pause skips this
            // step.
            base.OnPause();
            if (this.filterMenuToken != null)
            {
                this.Messenger.Unsubscribe<InspectionFilterMessage>(this.filterMenuToken);
                this.filterMenuToken = null;
            }
        }

        protected override void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs args)
        {
            base.OnNetworkStatusChanged(sender, args);

            if (!args.isConnect)
            {
                UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"));
            }
        }

        private void DeliveryAction(InspectionFilterMessage inspectionFilterMessage)
        {

            UiHelper.Hide(this.rightMenu);
        }

    }

}
