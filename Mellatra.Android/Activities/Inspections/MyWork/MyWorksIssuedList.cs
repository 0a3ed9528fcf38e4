/*
 * Lists the user's property inspections with an empty-state label shown when the list is empty.
 * When its view model is set, it registers itself with ICustomPresenter as the top activity for
 * MyWorksIssuedListViewModel. It listens for InspectionFilterMessage only between resume and pause
 * and hides the right menu when one arrives. Back closes it and opens the overview for the user's
 * own work.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Helper;
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.ViewModels.Inspection;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Java.Lang;
using AdapterView = Android.Widget.AdapterView;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
    [Activity(
        Label = "My Property Inspection List",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait
     )]
    public class MyWorksIssuedList : BaseInspectionFragmentActivity
    {

        /// <summary>
        /// Holds the subscription token. MvvmCross's messenger keeps subscriptions weakly by
        /// default, so the token must stay referenced for delivery to continue.
        /// </summary>
        MvxSubscriptionToken filterMenuToken;

        public new MyWorksIssuedListViewModel ViewModel
        {
            get
            {
                return (MyWorksIssuedListViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        protected override string Title => this["MyPropertyInspections"];

        protected override int LayoutResourceID => Resource.Layout.inspection_wo_list;

        protected override void  OnViewModelSet()
        {
                base.OnViewModelSet();

                Mvx.Resolve<ICustomPresenter>().RegisterTopActivity<MyWorksIssuedListViewModel>(this);
                MvxListView myPropertiesList = FindViewById<MvxListView>(Resource.Id.inspectionWOList);
                // The empty-state TextView is shown in place of the list whenever the list has no
                // rows.
                myPropertiesList.EmptyView = FindViewById<TextView>(Resource.Id.inspectionWOempty);
        }

        protected override void OnResume()
        {
            base.OnResume();
            filterMenuToken = Messenger.Subscribe<InspectionFilterMessage>(DeliveryAction);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The null check keeps a pause without a matching subscription from unsubscribing.
            // Clearing the token afterwards prevents a second unsubscribe on the next pause.
            if(filterMenuToken is not null)
            {
                Messenger.Unsubscribe<InspectionFilterMessage>(filterMenuToken);
                filterMenuToken = null;
            }
        }
        void DeliveryAction(InspectionFilterMessage inspectionFilterMessage)
        {
            UiHelper.Hide(rightMenu);
        }

        public override void OnBackPressed()
        {
            // The list is finished before the overview for WorkType.Mine is started, so it does
            // not stay on the back stack.
            Finish();
            Mellatra.Android.Overview.StartActivity(this, WorkType.Mine);
        }
    }
}
