/*
 * Shows work counts per list type for the property chosen in the property picker, in a mode read
 * from the "WorkType" intent extra. OnNewIntent sets the mode, header and menu item, then binds
 * the picker. OnResume creates the cancellation source and subscribes to the events that trigger a
 * refresh. UpdateWorkCount fetches counts asynchronously and passes them to a bind method that
 * rebuilds the rows. Each row's view id holds its WoListType value, so OnClick can pick the next
 * screen from the id alone.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections;
using System.Collections.Generic;
using Mellatra.Android.Controls;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Core.Models;
using Mellatra.Core.ViewModels;
using ListView = Android.Widget.ListView;
using static Android.App.ActionBar;
using System.Threading;
using Mellatra.Employees.Api.Models;
using Android.Graphics;
using Mellatra.Android.Activities.Inspections.MyWork;

namespace Mellatra.Android
{
    [Activity(
           Label = "Overview",
           ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
           LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop
       )]
    public class Overview : ScreenMenu, View.IOnClickListener
    {
        private LinearLayout itemContainer;
        private PropertyPicker propertyPicker;
        private WorkType workType;
        /// <summary>
        /// Created in OnResume and cancelled and disposed in OnPause, so count loads started while
        /// the screen was visible are abandoned once it leaves the foreground. UpdateWorkCount
        /// reads its token, and its callers are only subscribed between those two calls.
        /// </summary>
        private CancellationTokenSource cancelSource;

        /// <summary>
        /// Stores the mode under the "WorkType" key, the same key OnNewIntent reads back.
        /// </summary>
        public static Intent CreateIntent(Context context, WorkType workType)
        {
            Intent intent = new Intent(context, typeof(Overview));
            intent.PutExtraEnum("WorkType", workType);
            return intent;
        }

        public static void StartActivity(Context context, WorkType workType)
        {
            context.StartActivity(Overview.CreateIntent(context, workType));
        }
        protected override void OnCreate(Bundle bundle)
        {
            contentLayout = Resource.Layout.overview_content;
            base.OnCreate(bundle);

            SetHeaderBackgroundColor(Resource.Color.pm_task_normalbgcolor);

            itemContainer = FindViewById<LinearLayout>(Resource.Id.itemContainer);
            propertyPicker = FindViewById<PropertyPicker>(Resource.Id.PropertyPicker);

            // First launch goes through the same setup as a relaunch. With LaunchMode SingleTop,
            // starting this activity while it is already on top calls OnNewIntent instead of
            // creating a new instance.
            OnNewIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Replaces the stored Intent so later reads of Intent return the newest launch extras
            // rather than the first ones.
            Intent = intent;

            workType = intent.GetEnumExtra<WorkType>("WorkType");
            // Mine mode keeps this default module; every other mode switches to TenantRequests
            // below before the picker is bound.
            Mellatra.Core.Module module = new Mellatra.Core.Module();
            if (workType == WorkType.Mine)
            {
                SetHeaderTitle(AppGlobal.Resources.GetString("My_Work").ToUpper());
                SetDefaultMenuItem(2);
            }

            else
            {
                SetHeaderTitle(AppGlobal.Resources.GetString("Tenant_Requests").ToUpper());
                // Menu item 1 is selected only when UiHelper names this class as the overview
                // screen to show.
                if (UiHelper.OverviewScreenToShow() == typeof(Overview))
                    SetDefaultMenuItem(1);

                module = Core.Module.TenantRequests;

                // When offline in this mode, a message is shown. On confirming, this screen closes
                // and Home is started with ClearTop, which removes the activities above an
                // existing Home instance.
                if (!AppGlobal.IsOnline())
                {
                    UiHelper.Ok(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"),
                        () =>
                        {
                            Finish();
                            var intentx = new Intent(this, typeof(Home));
                            intentx.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(intentx);
                        });
                }
            }

            propertyPicker.DataBind(module, true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.cancelSource = new CancellationTokenSource();

            propertyPicker.PropertyChanged += OnPropertySelected;
            UpdateWorkCount();
            // Manager mode reacts to connectivity changes, while other modes refresh on data sync;
            // OnPause mirrors this split. Android pauses a SingleTop activity before delivering a
            // new intent, so the unsubscription uses the same workType as the matching
            // subscription.
            if (workType == WorkType.Manager)
            {
                NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChangeOverview;
            }
            else
            {
                AppGlobal.DataSync += this.OnDataSync;
            }
        }
        protected override void OnPause()
        {
            base.OnPause();
            if (workType == WorkType.Manager)
            {
                NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChangeOverview;
            }
            else
            {
                AppGlobal.DataSync -= this.OnDataSync;
            }
            propertyPicker.PropertyChanged -= OnPropertySelected;
            // Cancelling stops pending count loads; OnResume replaces the disposed source with a
            // new one.
            this.cancelSource.Cancel();
            this.cancelSource.Dispose();
        }
        private void OnDataSync(object sender, DataSyncEventArgs e)
        {
            // Counts are refetched only for sync events whose IsWoIncoming check passes.
            if (e.IsWoIncoming())
                UpdateWorkCount();
        }

        protected void OnNetworkStatusChangeOverview(object sender, NetworkStatusChangedEventArgs e)
        {
            // Reconnecting needs no action; only a lost connection shows the message and leaves
            // the screen.
            if (e.isConnect)
            {
                return;
            }

            UiHelper.Ok(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"),
                            () =>
                            {
                                Finish();
                                var intentx = new Intent(this, typeof(Home));
                                intentx.AddFlags(ActivityFlags.ClearTop);
                                StartActivity(intentx);
                            });
        }
        protected void OnPropertySelected(object sender, Controls.PropertyChangedEventArgs picked)
        {
            UpdateWorkCount();
        }

        public void OnClick(View v)
        {
            // Property inspections open their own list screen. Every other row opens TRListing,
            // with the row id cast back to its WoListType.
            if (v.Id == (int)WoListType.PropertyInspections)
            {
                OnPropertyInspectionsClick();
                return;
            }

            var intent = new Intent(this, typeof(TRListing));
            intent.PutExtraEnum("WoListType", (WoListType)v.Id);
            StartActivity(intent);
        }

        private void UpdateWorkCount()
        {
            // Only Mine and Manager modes fetch counts. For any other WorkType nothing is loaded
            // and the container keeps whatever rows it already has.
            switch (workType)
            {
                case WorkType.Mine:
                    UiHelper.DataBindAsync(this, Common.GetMyWorkCounts(propertyPicker.SelectedProperty.ID, cancelSource.Token), BindMyWork);
                    break;
                case WorkType.Manager:
                    UiHelper.DataBindAsync(this, Common.GetManagerCounts(propertyPicker.SelectedProperty.ID, cancelSource.Token), BindTrOverview);
                    break;
            }
        }

        private void BindMyWork(IDictionary<WoListType, int> items)
        {
            itemContainer.RemoveAllViews();

            // Rows are added in a fixed order (tickets, PMs, inspections), each with its own title
            // and background colour, and only for keys present in the result. A missing key
            // produces no row at all rather than a row showing zero.
            if (items.ContainsKey(WoListType.MyTickets))
                AddWorkView(WoListType.MyTickets, AppGlobal.Resources.GetString("MyWorkTrList"), items[WoListType.MyTickets], Resource.Color.pm_task_normalbgcolor);

            if (items.ContainsKey(WoListType.MyPms))
                AddWorkView(WoListType.MyPms, AppGlobal.Resources.GetString("MyWorkPmList"), items[WoListType.MyPms], Resource.Color.pm_task_completeButtonColor);

            if (items.ContainsKey(WoListType.PropertyInspections))
                AddWorkView(WoListType.PropertyInspections, AppGlobal.Resources.GetString("MyPropertyInspections"), items[WoListType.PropertyInspections], Resource.Color.AppColor);
        }

        private void BindTrOverview(IDictionary<WoListType, int> items)
        {
            itemContainer.RemoveAllViews();

            // Rows follow the dictionary's enumeration order. Each takes its title from the
            // resource string looked up by its key, and all share one background colour.
            foreach (var item in items)
            {
                AddWorkView(item.Key, AppGlobal.Resources.GetString(item.Key), item.Value, Resource.Color.pm_task_normalbgcolor);
            }
        }

        private void AddWorkView(WoListType woListType, string title, int count, int bgColor)
        {
            // Inflated without attaching to the container, so the view is filled in first and then
            // added explicitly at the end.
            var view = LayoutInflater.Inflate(Resource.Layout.overview_item, itemContainer, false);
            // OnClick casts this id back to WoListType. A row with a count of 0 is still shown but
            // gets no click listener, so it cannot open a list.
            view.Id = (int)woListType;

            view.FindViewById<TextView>(Resource.Id.textView1).Text = title;
            view.FindViewById<TextView>(Resource.Id.textView2).Text = count.ToString();

            if (count > 0)
            {
                view.SetOnClickListener(this);
            }

            view.FindViewById<LinearLayout>(Resource.Id.overviewDescBG).SetBackgroundResource(bgColor);

            itemContainer.AddView(view);
        }

        private void OnPropertyInspectionsClick()
        {
            var intent = new Intent(this, typeof(MyWorksIssuedList));
            StartActivity(intent);
        }
    }
}
