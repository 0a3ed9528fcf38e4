/*
 * Drives a work order search form in which subclasses carry out the actual searches. A search runs
 * either by number, through the image button or the keyboard Done key on the number field, or by
 * criteria, through the search button; the clear button calls a subclass handler as well. OnCreate
 * finds the views and sets label text, OnResume attaches the handlers and warns when offline, and
 * OnPause detaches them. The criteria fields survive recreation by being packed into a
 * WoListSearchView in OnSaveInstanceState and unpacked in OnRestoreInstanceState.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Core.ViewModels;

namespace Mellatra.Android.Activities.Search
{
    [Activity]
    public abstract class AbstractWorkOrderSearch : ScreenMenu
    {
        protected ImageButton idSearch;
        protected Button criteriaSearch;
        protected Button clearForm;

        /// <summary>
        /// Overwritten on each save and restore; it holds the criteria snapshot, not a live search.
        /// </summary>
        protected WoListSearchView search;
        /// <summary>
        /// Caps the work order number field at 15 characters through the input filter set in
        /// OnCreate.
        /// </summary>
        private readonly int MAX_ID_LENGTH = 15;

        protected EditText workOrderNum, tenant, contact, property, building, floor, suite, requestType;
        protected CheckBox includeClosed;


        /// <summary>
        /// The three abstract handlers are bound in OnResume; the number search also receives the
        /// Done action from the number field.
        /// </summary>
        protected abstract void OnIdSearch(object sender, EventArgs e);
        protected abstract void OnCriteriaSearch(object sender, EventArgs e);
        protected abstract void OnClear(object sender, EventArgs e);

        
        /// <summary>
        /// Subclasses may supply another layout, but it must still contain every view ID looked up
        /// in OnCreate and LoadLocalizationText.
        /// </summary>
        protected virtual int ResourceId
        {
            get { return Resource.Layout.complaints_search_form; }
        }

        protected virtual string Title
        {
            get { return AppGlobal.Resources.GetString("Details"); }
        }

        protected virtual string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_search_warning"); }
        }


        protected override void OnCreate(Bundle bundle)
        {
            // Must be set before base.OnCreate, which works with contentLayout, or the form views
            // would not exist for the lookups below.
            contentLayout = ResourceId;

            base.OnCreate(bundle);

            SetHeaderTitle(Title);

            SetHeaderBackgroundColor(Resource.Color.header_section, null);

            idSearch = FindViewById<ImageButton>(Resource.Id.search_criteria_id_search);

            criteriaSearch = FindViewById<Button>(Resource.Id.search_criteria_search);
            clearForm = FindViewById<Button>(Resource.Id.search_criteria_clear);

            // Runs after the layout is inflated, because it looks up labels and buttons by ID.
            LoadLocalizationText();

            //Text fields
            IInputFilter[] filters = new IInputFilter[1];

            // Only the work order number field gets this length filter; the other criteria fields
            // are unbounded.
            filters[0] = new InputFilterLengthFilter(MAX_ID_LENGTH);

            workOrderNum = FindViewById<EditText>(Resource.Id.search_criteria_workordernum);
            workOrderNum.SetFilters(filters);
            tenant = FindViewById<EditText>(Resource.Id.search_criteria_tenant);
            contact = FindViewById<EditText>(Resource.Id.search_criteria_contact);
            property = FindViewById<EditText>(Resource.Id.search_criteria_property);
            building = FindViewById<EditText>(Resource.Id.search_criteria_building);
            floor = FindViewById<EditText>(Resource.Id.search_criteria_floor);
            suite= FindViewById<EditText>(Resource.Id.search_criteria_suite);
            requestType= FindViewById<EditText>(Resource.Id.search_criteria_request_type);

            includeClosed = FindViewById<CheckBox>(Resource.Id.search_criteria_include_closed);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The header colour is set again on every resume, not only in OnCreate.
            SetHeaderBackgroundColor(Resource.Color.header_section, null);

            // The offline notice is only a warning; the handlers below are still attached, so the
            // form stays usable.
            if (!AppGlobal.IsOnline())
            {
                UiHelper.NotifyOffline(this, OfflineErrorMsg);
            }

            idSearch.Click += OnIdSearch;
            criteriaSearch.Click += OnCriteriaSearch;
            clearForm.Click += OnClear;
            workOrderNum.EditorAction += WorkOrderNumOnEditorAction;
            NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Hides the soft keyboard before the handlers are detached, so it does not stay open
            // over the next screen.
            GlobalHelper.HideKeyboard(this);
            idSearch.Click -= OnIdSearch;
            criteriaSearch.Click -= OnCriteriaSearch;
            clearForm.Click -= OnClear;
            workOrderNum.EditorAction -= WorkOrderNumOnEditorAction;
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Builds the snapshot with fixed paging values of 100 results and page 1, then copies
            // each criteria field and the checkbox.
            search = new WoListSearchView
            {
                MaxResults = 100,
                Page = 1,
                TenantName = tenant.Text,
                ContactName = contact.Text,
                PropertyName = property.Text,
                BuildingName = building.Text,
                Floor = floor.Text,
                Suite = suite.Text,
                RequestTypeDescription = requestType.Text,
                IncludeClosed = includeClosed.Checked,
            };
            // Stored under the key "searchObj", which OnRestoreInstanceState must read with the
            // same key.
            UiHelper.PutObject(outState, "searchObj", search);
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Android calls this after OnCreate, so the fields assigned there already exist when
            // the saved values are written back into them.
            base.OnRestoreInstanceState(savedInstanceState);
            search = UiHelper.GetObject<WoListSearchView>(savedInstanceState, "searchObj");
            tenant.Text = search.TenantName;
            contact.Text = search.ContactName;
            property.Text = search.PropertyName;
            building.Text = search.BuildingName;
            floor.Text = search.Floor;
            suite.Text = search.Suite;
            requestType.Text = search.RequestTypeDescription;
            includeClosed.Checked = search.IncludeClosed;
        }

        private void WorkOrderNumOnEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            // The Done key on the number field runs the same handler as the number search button,
            // passing the editor event as its args.
            if (editorActionEventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Done)
                OnIdSearch(sender, editorActionEventArgs);
        }

        void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs networkStatusChangedEventArgs)
        {
            // Only disconnects are reported; unlike the directory list, this form warns whenever
            // the connection drops.
            if(networkStatusChangedEventArgs.isConnect) 
                return;

            UiHelper.NotifyOffline(this, OfflineErrorMsg);
        }

        /// <summary>
        /// Fills every label, the checkbox text and the two form buttons from the localized
        /// resources.
        /// </summary>
        protected void LoadLocalizationText()
        {
            //Headers
            FindViewById<TextView>(Resource.Id.search_criteria_OR).Text = AppGlobal.Resources.GetString("workorder_search_or");

            //Input fields
            FindViewById<TextView>(Resource.Id.search_criteria_WO_txt_view).Text = AppGlobal.Resources.GetString("workorder_search_work_order_num");
            FindViewById<TextView>(Resource.Id.search_criteria_tenant_txt_view).Text = AppGlobal.Resources.GetString("Tenant");
            FindViewById<TextView>(Resource.Id.search_criteria_contact_txt_view).Text = AppGlobal.Resources.GetString("Contact");
            FindViewById<TextView>(Resource.Id.search_criteria_property_txt_view).Text = AppGlobal.Resources.GetString("Property");
            FindViewById<TextView>(Resource.Id.search_criteria_building_txt_view).Text = AppGlobal.Resources.GetString("BUILDING");
            FindViewById<TextView>(Resource.Id.search_criteria_floor_txt_view).Text = AppGlobal.Resources.GetString("FLOOR");
            FindViewById<TextView>(Resource.Id.search_criteria_suite_txt_view).Text = AppGlobal.Resources.GetString("Suite");
            FindViewById<TextView>(Resource.Id.search_criteria_request_type_txt_view).Text = AppGlobal.Resources.GetString("Request_Type");
            FindViewById<CheckBox>(Resource.Id.search_criteria_include_closed).Text = AppGlobal.Resources.GetString("Include_Closed");

            //Buttons
            FindViewById<Button>(Resource.Id.search_criteria_clear).Text = AppGlobal.Resources.GetString("button_reset");
            FindViewById<Button>(Resource.Id.search_criteria_search).Text = AppGlobal.Resources.GetString("Search");
        }
    }
}
