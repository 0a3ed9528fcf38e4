/*
 * Shows a paged list of work orders. The WoListType passed in the starting intent fixes the list's
 * title, header colour and data source. OnCreate finds views and binds the property and sort
 * pickers, except for Search lists, which hide the drop bar and leave those picker fields null.
 * OnResume creates a fresh cancellation source, attaches handlers and loads data; OnPause detaches
 * the same handlers and cancels pending loads, so the two must stay in step. Every change of page,
 * sort or property, and every downward data sync, goes through DataBind, which picks a query and
 * passes its result to ProcessResult to fill the adapter and paging bar.
 */
using System.Threading;
using System.Linq;
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


using Mellatra.Android.Activities.TR;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Android.Controls;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;

namespace Mellatra.Android
{
    [Activity(Label = "Angus", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TRListing : ScreenMenu
    {
        /// <summary>
        /// The list type travels as an enum extra and the optional search view as an object extra;
        /// OnCreate reads both back.
        /// </summary>
        public static void StartActivity(Context context, WoListType woListType, WoListSearchView searchView = null)
        {
            var intent = new Intent(context, typeof(TRListing));
            UiHelper.PutExtraEnum(intent, "WoListType", woListType);

            if (searchView != null)
            {
                UiHelper.PutExtraObject(intent, "searchView", searchView);
            }

            context.StartActivity(intent);
        }
        #region Override functions

        protected override void OnCreate(Bundle bundle)
        {
            this.contentLayout = Resource.Layout.TRListing;

            base.OnCreate(bundle);

            woListType = UiHelper.GetEnumExtra<WoListType>(this.Intent, "WoListType");

            adapter = new WorkOrderAdapter(this, woListType);

            // Falls back to an empty search view when none was passed, replacing the instance
            // created by the field initializer.
            this.search = UiHelper.GetExtraObject<WoListSearchView>(this.Intent, "searchView") ?? new WoListSearchView();

            FindViewById<PropertyPicker>(Resource.Id.dp_Prop).Prompt = AppGlobal.Resources.GetString("Select_Property");
            FindViewById<SortPicker>(Resource.Id.dp_Sort).Prompt = AppGlobal.Resources.GetString("SortBy");
            FindViewById<TextView>(Resource.Id.wo_Empty).Text = AppGlobal.Resources.GetString("No_Work_Orders");

            // MyPm gets the PM header colour and every other type the TR colour. Types without
            // their own case use the list type itself as the resource key for the title.
            switch (woListType)
            {
                case WoListType.MyPm:
                    SetHeaderBackgroundColor(Resource.Color.PmHeader);
                    SetHeaderTitle(AppGlobal.Resources.GetString("MyWorkPmList"));
                    break;
                case WoListType.MyTr:
                    SetHeaderBackgroundColor(Resource.Color.TrHeader);
                    SetHeaderTitle(AppGlobal.Resources.GetString("MyWorkTrList"));
                    break;
                case WoListType.Search:
                    SetHeaderBackgroundColor(Resource.Color.TrHeader);
                    SetHeaderTitle(AppGlobal.Resources.GetString("SearchResultList"));
                    break;
                default:
                    SetHeaderBackgroundColor(Resource.Color.TrHeader);
                    SetHeaderTitle(AppGlobal.Resources.GetString(woListType));
                    break;
            }



            pagingBar = FindViewById<LinearLayout>(Resource.Id.page_Bar);
            lblPage = pagingBar.FindViewById<TextView>(Resource.Id.page_Num);
            btnPrev = pagingBar.FindViewById<Button>(Resource.Id.btn_Prev);
            btnNext = pagingBar.FindViewById<Button>(Resource.Id.btn_Next);
            // Stays hidden until ProcessResult finds more than one page.
            pagingBar.Visibility = ViewStates.Gone;

            btnPrev.Text = AppGlobal.Resources.GetString("Prev_Button");
            btnNext.Text = AppGlobal.Resources.GetString("Next_Button");

            //hide drop bar when search screen
            if (woListType != WoListType.Search)
            {
                // Pickers are bound only for non-search lists. MyPm binds the property picker to
                // the PM module; every other type binds it to TR.
                propertyPickerLayout = FindViewById<RelativeLayout>(Resource.Id.dp_Layout_Prop);
                propertyPickerText = propertyPickerLayout.FindViewById<TextView>(Resource.Id.spinner_Text);
                propertyPicker = FindViewById<PropertyPicker>(Resource.Id.dp_Prop);
                propertyPicker.DataBind(woListType == WoListType.MyPm ? Module.PM : Module.TR, true);
                propertyPickerText.Text = propertyPicker.SelectedProperty.Name;

                sortPickerLayout = FindViewById(Resource.Id.dp_Layout_Sort);
                sortPickerText = sortPickerLayout.FindViewById<TextView>(Resource.Id.spinner_Text);
                sortPicker = FindViewById<SortPicker>(Resource.Id.dp_Sort);
                sortPicker.DataBind(woListType);
            }
            else
            {
                // For Search the picker fields stay null, which is why OnResume, OnPause and
                // DataBind all check them before use.
                dropBar = FindViewById<LinearLayout>(Resource.Id.drop_Bar);
                dropBar.Visibility = ViewStates.Gone;
            }

            list = FindViewById<ListView>(Resource.Id.wo_List);
            list.Adapter = adapter;
        }

        protected override void OnResume()
        {
            SetScreenName();

            base.OnResume();

            // A new source is needed on each resume because OnPause cancels and disposes the
            // previous one.
            cancelSource = new CancellationTokenSource();

            btnNext.Click += OnNextClick;
            btnPrev.Click += OnPrevClick;

            if (sortPickerLayout != null && sortPicker != null)
            {
                sortPickerLayout.Click += OnSortClick;
                sortPicker.SortChanged += OnSortSelected;

                sortPickerText.Text = sortPicker.PrimarySort.DisplayName;
                sortPickerText.ContentDescription = "SortPickerContentDescription";
            }

            if (propertyPickerLayout != null && propertyPicker != null)
            {
                propertyPickerLayout.Click += OnPropertyClick;
                propertyPicker.PropertyChanged += OnPropertySelected;

                propertyPickerText.Text = propertyPicker.SelectedProperty.Name;
                propertyPickerText.ContentDescription = "PropertyPickerContentDescription";
            }

            adapter.WorkOrderSelected += this.OnWorkOrderSelected;

            DataBind();

            // Only the personal lists reload on sync. Manager and search lists do not subscribe,
            // and OnPause unsubscribes under the same condition.
            if (woListType == WoListType.MyPm || woListType == WoListType.MyTr)
            {
                AppGlobal.DataSync += this.OnDataSync;
            }
        }

        private void SetScreenName()
        {
            // Types without a case leave ScreenName unchanged.
            switch (this.woListType)
            {
                case WoListType.MyPm:
                    ScreenName = "MY PM List";
                    break;
                case WoListType.MyTr:
                    ScreenName = "My TR List";
                    break;
                case WoListType.Search:
                    ScreenName = "Search TR";
                    break;
                case WoListType.TrOutstanding:
                    ScreenName= "TR Outstanding";
                    break;
                case WoListType.TrScheduled:
                    ScreenName = "TR Scheduled";
                    break;
                case WoListType.TrRequiresDispatch:
                    ScreenName = "TR Requires Dispatch";
                    break;
                case WoListType.TrEscalated:
                    ScreenName = "TR Escalated";
                    break;
                case WoListType.TrCompleted:
                    ScreenName = "TR Completed";
                    break;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (woListType == WoListType.MyPm || woListType == WoListType.MyTr)
            {
                AppGlobal.DataSync -= this.OnDataSync;
            }

            adapter.WorkOrderSelected -= this.OnWorkOrderSelected;

            if (propertyPickerLayout != null)
            {
                propertyPickerLayout.Click -= OnPropertyClick;
            }

            if (propertyPicker != null)
            {
                propertyPicker.PropertyChanged -= OnPropertySelected;
            }

            if (sortPickerLayout != null)
            {
                sortPickerLayout.Click -= OnSortClick;
            }

            if (sortPicker != null)
            {
                sortPicker.SortChanged -= OnSortSelected;
            }

            btnNext.Click -= OnNextClick;
            btnPrev.Click -= OnPrevClick;

            // Cancels the queries DataBind started with this token during the current resume.
            cancelSource.Cancel();
            cancelSource.Dispose();
        }

        public override void OnBackPressed()
        {
            // The activity finishes first. MyPm and MyTr then open Overview for the user's own
            // work, and other non-search types open the manager Overview. Search simply closes,
            // revealing whatever lies beneath.
            this.Finish();

            if (woListType == WoListType.MyPm || woListType == WoListType.MyTr)
            {
                Overview.StartActivity(this, WorkType.Mine);
                return;
            }

            if (woListType != WoListType.Search)
            {
                Overview.StartActivity(this, WorkType.Manager);
                return;
            }
        }

        #endregion Override functions

        #region Event Handlers

        private void OnDataSync(object sender, DataSyncEventArgs e)
        {
            // Only syncs in the Down direction can trigger a reload.
            if (e.Direction != DataSyncDirection.Down)
            {
                return;
            }

            // Reloads when incoming work orders arrive, or, on the MyTr list only, when file
            // attachments were synced.
            if (e.IsWoIncoming())
            {
                this.DataBind();
            }
            else if (woListType == WoListType.MyTr && e.ObjectType == typeof(Employees.Api.Models.FileAttachment))
            {
                this.DataBind();
            }
        }

        private void OnNextClick(object sender, EventArgs e)
        {
            // The page stays in range through the Prev/Next enablement set in ProcessResult, which
            // also resets an out-of-range page.
            this.search.Page++;
            DataBind();
        }

        private void OnPrevClick(object sender, EventArgs e)
        {
            this.search.Page--;
            DataBind();
        }

        private void OnWorkOrderSelected(object sender, WoSelectedEventArgs e)
        {
            Intent intent = null;

            // The selected ID is also stored globally in GlobalHelper.WOId before navigating.
            GlobalHelper.WOId = e.WorkOrderID;

            // MyPm opens PMDetail with PmDetailType set to Detail and the ID under "woId". Every
            // other type opens WoDetailActivity.
            if (woListType != WoListType.MyPm)
            {
                intent = WoDetailActivity.CreateWoDetailIntent<WoDetailActivity>(this, e.WorkOrderID);
            }
            else
            {
                GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Detail);
                intent = new Intent(this, typeof(PMDetail));
                intent.PutExtra("woId", e.WorkOrderID);
            }

            this.StartActivity(intent);
        }

        private void OnSortClick(object sender, EventArgs e)
        {
            // A tap on the surrounding layout opens the hidden picker as if the picker itself had
            // been tapped.
            this.sortPicker.PerformClick();
        }

        private void OnPropertyClick(object sender, EventArgs e)
        {
            this.propertyPicker.PerformClick();
        }

        private void OnPropertySelected(object sender, PropertyChangedEventArgs e)
        {
            this.propertyPickerText.Text = e.PropertyName;
            this.search.PropertyID = e.PropertyID;
            // A new filter restarts at page 1, so the old page number is not applied to a
            // different result set.
            this.search.Page = 1;
            this.DataBind();
        }

        private void OnSortSelected(object sender, SortChangedEventArgs e)
        {
            // The first sort is the primary one and is the one displayed. An empty Sorts list
            // would make First throw.
            this.sortPickerText.Text = e.Sorts.First().DisplayName;
            this.search.Sorts = e.Sorts;
            this.search.Page = 1;
            this.DataBind();
        }

        #endregion Event Handlers

        #region Private Stuffs

        private void DataBind()
        {
            // PropertyID is reloaded from AppGlobal.SelectedPropertyID on every bind, whatever
            // search held before; sorts come from the picker when one exists.
            search.PropertyID = AppGlobal.SelectedPropertyID;

            if (sortPicker != null)
            {
                search.Sorts = sortPicker.SelectedSortParameters;
            }

            // MyPm always queries PM work, whether online or not.
            if (woListType == WoListType.MyPm)
            {
                UiHelper.DataBindAsync(
                    this,
                    Data.PmWorkOrders.GetMyWorkList(this.search, cancelSource.Token),
                    this.ProcessResult
                );

                return;
            }

            // search result online
            if (woListType == WoListType.Search && AppGlobal.IsOnline())
            {
                // Search queries the server only while online.
                UiHelper.DataBindAsync(
                    this,
                    Data.TrWorkOrders.Search(this.search, cancelSource.Token),
                    this.ProcessResult
                );

                return;
            }

            // In the remaining cases MyTr loads regardless of connectivity, and manager lists load
            // only when online. A Search list while offline passes neither check and loads
            // nothing, leaving the current rows in place.
            if (woListType == WoListType.MyTr || AppGlobal.IsOnline() == true)
            {
                UiHelper.DataBindAsync(
                    this,
                    Data.TrWorkOrders.GetTrWorkOrderList(woListType, this.search, cancelSource.Token),
                    this.ProcessResult
                );
            }
        }

        private void ProcessResult<T>(QueryResult<T> r) where T : class, ISyncModel
        {
            // Ignores a result that arrives while another one is being applied.
            if (isBinding)
            {
                return;
            }

            isBinding = true;

            // Scrolls back to the top whenever a new page of results arrives.
            list.SetSelectionAfterHeaderView();

            adapter.DataBind(r.Results);

            if (list.EmptyView == null)
            {
                // The empty view is attached on the first result, after which the list controls
                // its visibility.
                list.EmptyView = FindViewById(Resource.Id.wo_Empty);
            }

            // For example, Total 45 with MaxResults 20 gives ceil(2.25) = 3 pages. Total 0 gives 0
            // pages and hides the bar.
            int totalPages = (int)Math.Ceiling((double)r.Total / this.search.MaxResults);
            this.pagingBar.Visibility = totalPages > 1 ? ViewStates.Visible : ViewStates.Gone;
            this.btnPrev.Enabled = this.search.Page > 1;
            // On page 3 of 3, Prev is enabled and Next is disabled; with a single page both stay
            // hidden with the bar.
            this.btnNext.Enabled = totalPages > 1 && this.search.Page < totalPages;
            this.lblPage.Text = String.Format(AppGlobal.Resources.GetString("list_page_count"), this.search.Page, totalPages);

            // Cleared before the possible rebind below, so the guard does not drop that rebind's
            // result.
            isBinding = false;

            if (totalPages > 0)
            {
                // Handles a result set that shrank. For example, on page 3 with Total now 30 (2
                // pages), the page resets to 1 and the list reloads.
                if (this.search.Page > 1 && this.search.Page > totalPages)
                {
                    this.search.Page = 1;
                    this.DataBind();
                }
            }

        }

        #endregion Private Stuffs

        private WorkOrderAdapter adapter;
        private WoListType woListType;

        private LinearLayout dropBar;

        private View sortPickerLayout;
        private TextView sortPickerText;

        private ListView list;

        private RelativeLayout propertyPickerLayout;
        private TextView propertyPickerText;

        private PropertyPicker propertyPicker;
        private SortPicker sortPicker;

        private LinearLayout pagingBar;
        private TextView lblPage;
        private Button btnPrev;
        private Button btnNext;
        /// <summary>
        /// OnCreate replaces this with the intent's search view or a new one. It carries the page,
        /// property and sorts for every query.
        /// </summary>
        private WoListSearchView search = new WoListSearchView();
        private CancellationTokenSource cancelSource;
        /// <summary>
        /// Re-entrance guard for ProcessResult, set only while a result is being applied.
        /// </summary>
        private bool isBinding;
    }
}
