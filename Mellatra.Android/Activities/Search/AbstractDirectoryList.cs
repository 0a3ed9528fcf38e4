/*
 * Shows a paged, searchable directory list in which subclasses supply the row type, the titles and
 * the query. OnCreate builds the shared DirectorySearchArgs and wires the views, and OnResume
 * loads the first page and subscribes the handlers that OnPause removes again. Each search,
 * property change or page button edits searchArgs and calls GenerateList. GenerateList awaits the
 * subclass DataBind, replaces the adapter data, stores the total and redraws the paging bar.
 * CurrentPage, TotalRecords and searchArgs.Skip must move together, since Skip is always
 * CurrentPage * MaxRecords.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.Search
{
    [Activity(Label = "DirectoryList", ScreenOrientation = ScreenOrientation.Portrait)]
    public abstract class AbstractDirectoryList<T> : ScreenMenu where T : class, new()
    {
        protected EditText searchField;
        protected ImageButton searchBtn;
        protected ListView directoryList;
        protected Controls.PropertyPicker propertyDropDown;
        protected LinearLayout pagingBar;
        protected TextView lblPage;
        protected Button btnPrev, btnNext;
        protected LinearLayout pickerFilterLayout;

        /// <summary>
        /// Built once in OnCreate and also set as the ListView adapter; GenerateList casts the
        /// adapter back to this type to push new rows.
        /// </summary>
        protected DirectoryListAdapter<T> directoryListAdapter;

        /// <summary>
        /// Holds the total match count across all pages, taken from the last query result, and
        /// drives both the paging bar and the Next button limit.
        /// </summary>
        protected int TotalRecords = 0;
        /// <summary>
        /// Zero-based page index; the label shows it plus one, and any change must be mirrored into
        /// searchArgs.Skip.
        /// </summary>
        protected int CurrentPage = 0;

        /// <summary>
        /// Page size, used as both the query Top and the step for Skip, so 50 rows per page.
        /// </summary>
        protected int MaxRecords = 50;

        /// <summary>
        /// One request object is reused for every query: the handlers here set Skip and Name, and
        /// subclass DataBind overrides add their own filters before the query is sent.
        /// </summary>
        protected DirectorySearchArgs searchArgs;


        //Return custom title
        protected virtual string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Search"); }
        }

        //Return a string to display when there are no contacts in the list
        protected virtual string EmptyListString
        {
            get { return AppGlobal.Resources.GetString("Empty_List"); }
        }

        /// <summary>
        /// Passed to the adapter in OnCreate, so overriding it changes how rows are handled for
        /// that list.
        /// </summary>
        protected virtual SearchType SearchType
        {
            get { return SearchType.Search; }
        }

        /// <summary>
        /// When true, the list loads only while online and disconnects show the offline notice.
        /// </summary>
        protected virtual bool OnlineOnly
        {
            get { return true; }
        }

        protected virtual string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_search_warning"); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            //Mark content layout here, so None header and graphic won't be overwritten.
            contentLayout = Resource.Layout.contactsearchview;

            base.OnCreate(bundle);

            SetHeaderTitle(HeaderTitle);
            SetHeaderBackgroundColor(Resource.Color.header_section, null);

            //search settings
            searchArgs = new DirectorySearchArgs();
            // Skip is 0 here because CurrentPage starts at 0, and the all-pages inline count makes
            // the result carry the full total that paging needs.
            searchArgs.Top = MaxRecords;
            searchArgs.Skip = CurrentPage * MaxRecords;
            searchArgs.InlineCount = InlineCountType.AllPages;

            searchField = FindViewById<EditText>(Resource.Id.search_field_value);
            searchBtn = FindViewById<ImageButton>(Resource.Id.search_button);
            directoryList = FindViewById<ListView>(Resource.Id.search_list);


            directoryListAdapter = new DirectoryListAdapter<T>(this, SearchType);
            directoryList.Adapter = directoryListAdapter;

            var emptyListView = FindViewById<TextView>(Resource.Id.empty_list_view);
            emptyListView.Text = EmptyListString;
            // The ListView shows this text view in place of rows whenever the adapter has no
            // items.
            directoryList.EmptyView = emptyListView;

            pickerFilterLayout = FindViewById<LinearLayout>(Resource.Id.property_filter_picker);
            propertyDropDown = FindViewById<Controls.PropertyPicker>(Resource.Id.property_dropdown);
            propertyDropDown.DataBind(Module.Contact, true);

            pagingBar = FindViewById<LinearLayout>(Resource.Id.paging_bar_layout);
            lblPage = pagingBar.FindViewById<TextView>(Resource.Id.center_paging);
            btnPrev = pagingBar.FindViewById<Button>(Resource.Id.left_paging);
            btnNext = pagingBar.FindViewById<Button>(Resource.Id.right_paging);
            btnNext.Text = AppGlobal.Resources.GetString("Next_Button");
            btnPrev.Text = AppGlobal.Resources.GetString("Prev_Button");

            // Stays hidden until UpdatePagingBar sees more rows than fit on one page.
            pagingBar.Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Loads when the list does not need a connection or the device is online; otherwise it
            // only shows the offline notice, and the handlers below are still attached.
            if (!OnlineOnly || (OnlineOnly && AppGlobal.IsOnline()))
            {
                GenerateList();
            }
            else
            {
                UiHelper.NotifyOffline(this, OfflineErrorMsg);
            }

            // Subscribed on every resume and removed in OnPause, so each handler stays attached
            // only once.
            propertyDropDown.PropertyChanged += OnPropertyChanged;
            directoryListAdapter.ItemSelectEvent += OnItemSelectEvent;
            searchBtn.Click += OnSearchBtnClick;
            searchField.EditorAction += OnSearchFieldEditorAction;
            btnNext.Click += OnBtnNextClick;
            btnPrev.Click += OnBtnPrevClick;
            NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Mirrors OnResume exactly; if a pair were missed, the handler would be added again on
            // the next resume and fire twice.
            propertyDropDown.PropertyChanged -= OnPropertyChanged;
            directoryListAdapter.ItemSelectEvent -= OnItemSelectEvent;
            searchBtn.Click -= OnSearchBtnClick;
            searchField.EditorAction -= OnSearchFieldEditorAction;
            btnNext.Click -= OnBtnNextClick;
            btnPrev.Click -= OnBtnPrevClick;
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;
        }

        void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs networkStatusChangedEventArgs)
        {
            // Only a lost connection is acted on; regaining it does not reload the list.
            if (networkStatusChangedEventArgs.isConnect)
                return;

            if (OnlineOnly) 
                UiHelper.NotifyOffline(this, OfflineErrorMsg);
        }

        //Event handler for dropdown
        void OnPropertyChanged(object sender, Controls.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The chained assignment sets both CurrentPage and Skip to 0, so a new filter always
            // starts on the first page with the current trimmed search text.
            searchArgs.Skip = CurrentPage = 0;
            searchArgs.Name = searchField.Text.Trim();
            GenerateList();

        }

        //Event handler for search button
        void OnSearchBtnClick(object sender, EventArgs eventArgs)
        {
            searchField.ClearFocus();
            GlobalHelper.HideKeyboard(this);
            searchArgs.Skip = CurrentPage = 0;
            searchArgs.Name = searchField.Text.Trim();
            GenerateList();
        }

        void OnSearchFieldEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            // Only the keyboard Done action runs a search, repeating the search button steps;
            // other editor actions are ignored.
            if (editorActionEventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                searchField.ClearFocus();
                GlobalHelper.HideKeyboard(this);
                searchArgs.Skip = CurrentPage = 0;
                searchArgs.Name = searchField.Text.Trim();
                GenerateList();
            }
        }

        //Regenerate records and page bar
        void GenerateList()
        {
            // Starts the subclass query with the selected property ID; the callback replaces all
            // adapter rows with this page, records the total and then refreshes the paging bar, in
            // that order, because the bar reads TotalRecords.
            UiHelper.DataBindAsync(this, DataBind(propertyDropDown.SelectedProperty.ID),
                x =>
                {
                    ((DirectoryListAdapter<T>)directoryList.Adapter).UpdateData(x.Results.ToArray());
                    TotalRecords = x.Total;
                    UpdatePagingBar();
                    
                });
        }

        protected void UpdatePagingBar()
        {
            // The page count is the total divided by the page size, rounded up: with 120 records
            // and 50 per page it is 2 + 1 = 3, and at CurrentPage 2 the label gets 3 and 3 while
            // Next is disabled; 50 or fewer records hide the bar.
            if (TotalRecords > MaxRecords)
            {
                int maxPageCount = TotalRecords / MaxRecords + ((TotalRecords % MaxRecords > 0) ? 1 : 0);
                pagingBar.Visibility = ViewStates.Visible;
                btnPrev.Enabled = CurrentPage > 0;
                btnNext.Enabled = (CurrentPage >= 0) && (CurrentPage < maxPageCount - 1);
                lblPage.Text = String.Format(AppGlobal.Resources.GetString("list_page_count"), CurrentPage + 1, maxPageCount);
            }
            else
            {
                pagingBar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Subclasses decide what a row tap opens; the adapter raises this event with the row as
        /// sender.
        /// </summary>
        protected abstract void OnItemSelectEvent(object sender, EventArgs eventArgs);

        protected virtual void OnBtnPrevClick(object sender, EventArgs eventArgs)
        {
            // The guard keeps the page from going below 0 even if the button was still enabled.
            if (CurrentPage > 0)
            {
                CurrentPage--;
                searchArgs.Skip = CurrentPage * MaxRecords;
                GenerateList();
            }
        }

        protected virtual void OnBtnNextClick(object sender, EventArgs eventArgs)
        {
            // Recomputes the same rounded-up page count as UpdatePagingBar, so Next cannot move
            // past the last page, for example past index 2 when there are 3 pages.
            int maximumPageCount = TotalRecords / MaxRecords + ((TotalRecords % MaxRecords > 0) ? 1 : 0);

            if (CurrentPage < maximumPageCount - 1)
            {
                CurrentPage++;
                searchArgs.Skip = CurrentPage * MaxRecords;
                GenerateList();
            }
        }

        //Data loading method
        protected abstract System.Threading.Tasks.Task<QueryResult<T>> DataBind(int propertyId);
    }
}
