/*
 * Lists a work order's services through WorkOrderServiceListViewModel, showing the "no service"
 * text view when the list is empty. The activity finishes itself when a CloseListMessage arrives.
 * The messenger subscription exists only between OnResume and OnPause, so a message published
 * while the activity is paused does not close it. The title and colour come from the overrides
 * below.
 */
namespace Mellatra.Android.Activities.TR.Service
{
    using System;
    using Mellatra.Core;
    using Mellatra.Core.Message;
    using Mellatra.Core.ViewModels.Tr.Service;

    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;

    using global::Android.App;
    using global::Android.Content.PM;

    using MvxListView = Cirrious.MvvmCross.Binding.Droid.Views.MvxListView;

    [Activity(Label = "Work Order Services", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class WoServiceList : BaseWoFragmentActivity
    {
        /// <summary>
        /// Holds the CloseListMessage subscription while the activity is resumed, and is null
        /// otherwise. Keeping the token is what keeps the messenger subscription alive.
        /// </summary>
        private MvxSubscriptionToken CloseToken;


        public new WorkOrderServiceListViewModel ViewModel
        {
            get { return (WorkOrderServiceListViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override int TitleBarColor
        {
            get
            {
                return Resource.Color.wo_service;
            }
        }

        protected override string Title
        {
            get { return AppGlobal.Resources.GetString("Services").ToUpper(); }
        }

        protected override int LayoutResourceID
        {
            get
            {
                return (Resource.Layout.activity_wo_service_list);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Delivery happens on the main thread, so Finish is called from the UI thread.
            this.CloseToken = Messenger.SubscribeOnMainThread<CloseListMessage>(this.OnCloseList);
        }

        protected override void OnPause()
        {
            // The null check makes a pause without an active subscription harmless. Clearing the
            // token stops a second pause from unsubscribing twice.
            if (this.CloseToken != null)
            {
                Messenger.Unsubscribe<CloseListMessage>(this.CloseToken);
                this.CloseToken = null;
            }

            base.OnPause();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            var list = FindViewById<MvxListView>(Resource.Id.lstServices);
            // The list shows this text view in its place when it has no items.
            list.EmptyView = FindViewById<global::Android.Widget.TextView>(Resource.Id.no_service);
        }

        private void OnCloseList(CloseListMessage msg)
        {
            this.Finish();
        }

        /// <summary>
        /// Unlike WoService, this loads the sliding menu every time it is called, without checking
        /// the action bar's existing actions.
        /// </summary>
        protected override void LoadActivitySlidingMenu()
        {
            LoadSlidingMenu(ViewModel);
        }
    }
}
