/*
 * Lets the user narrow a location through cascading pickers (property, then building, then floor,
 * then suite), fetch the equipment there, pick one row and assign the scanned asset code to it.
 * Choosing a property loads its buildings, a building loads its floors, and a floor loads its
 * suites. Each change clears the equipment list and disables Assign until a new row is reported
 * through equipmentSelected. A JSON location filter passed in by the caller preselects each level
 * as its data arrives. After a successful assignment, the current selection is serialized back as
 * the activity result. While the screen is resumed, a lost connection shows a blocking dialog that
 * leads back to Home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Controls;
using Mellatra.Core;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Views;
using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;
using Environment = Android.OS.Environment;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace Mellatra.Android.Activities.AssetTag
{
    /// <summary>
    /// Screen that ties a scanned asset code to one equipment record. It serves as the cancel
    /// listener for its own dialogs and implements IListenEquipmentSelection, whose
    /// equipmentSelected records the chosen row.
    /// </summary>
    [Activity(Label = "AssignEquipmentActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class AssignEquipmentActivity : ScreenMenu, IDialogInterfaceOnCancelListener, IListenEquipmentSelection
    {

        public static readonly int SEND_RESULT_CODE = 11;
        /// <summary>
        /// Intent extra name used in both directions: OnCreate reads a JSON LocationFilter from it,
        /// and the success dialog writes the current filter back under it.
        /// </summary>
        public static readonly string SEND_RESULT_KEY = "passing_filter_object";

        private PropertyPicker propertyDropDown;
        private ASpinner buildingDropDown;
        private ASpinner floorDropDown;
        private ASpinner suiteDropDown;
        private TextView propertyLabel;
        private TextView buildingLabel;
        private TextView floorLabel;
        private TextView suiteLabel;
        private TextView noEquipFoundLabel;

        private Button getListBtn;
        private Button assignBtn;

        private ListView equipmentListview;

        /// <summary>
        /// When true, the building and floor pickers start hidden, and the floor picker hides again
        /// when a building has fewer than two floors. It starts false here.
        /// </summary>
        private bool isAutoHideFilters = false;
        /// <summary>
        /// Controls only whether labels become visible along with their pickers; the pickers
        /// themselves are shown either way.
        /// </summary>
        private bool doShowLabels = false;


        private EquipmentsListAdapter equipmentsListAdapter = null;
        /// <summary>
        /// Last non-empty search result; selectedEquipIndex indexes into this array when the code
        /// is assigned.
        /// </summary>
        private Equipment[] equipmentList = null;

        /// <summary>
        /// Asset code from the scan screen's intent extra, or an empty string when absent; it is
        /// sent unchanged with the assignment request.
        /// </summary>
        private string scannedAssetCode;
        /// <summary>
        /// Value sent to the server for floor or suite when the picker's "All" entry (ID 0) is
        /// selected.
        /// </summary>
        private const string allFloorsSuites = "-1";

        /// <summary>
        /// -1 means no row is chosen; Assign is enabled only when this is zero or more.
        /// </summary>
        private int selectedEquipIndex = -1;

        private AlertDialog alert;
        /// <summary>
        /// Starts true so showNetworkError shows nothing until OnResume has run; OnPause sets it
        /// back to true.
        /// </summary>
        private bool paused = true;
        /// <summary>
        /// Filled only when the user taps "scan another" after a successful assignment, then
        /// returned to the caller as JSON.
        /// </summary>
        private LocationFilter locationFilter;
        /// <summary>
        /// Caller's filter, used to preselect the building, floor and suite pickers as each list
        /// loads. OnPause clears it, so reloads after a pause fall back to the default selections.
        /// </summary>
        private LocationFilter receivedeLocationFilter;

        private readonly GenericListView blankData = new GenericListView { ID = -1, Name = "" };

        private NetworkConnectionStatusUpdate _networkConnectionStatusUpdate;

        #region Activity Lifecycle
        protected override void OnCreate(Bundle bundle)
        {
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            // The layout resource is set before base.OnCreate is called; every view lookup below
            // happens after that call.
            contentLayout = Resource.Layout.ViewAssignAssetCodeForm;
            base.OnCreate(bundle);


            // A missing or empty extra leaves receivedeLocationFilter null, and the pickers then
            // use their default selections.
            var receivingResult = Intent.GetStringExtra(SEND_RESULT_KEY);
            if (!string.IsNullOrEmpty(receivingResult))
            {
                receivedeLocationFilter = JsonConvert.DeserializeObject<LocationFilter>(receivingResult);
            }
            // Both the receiver instance's event and the static NetworkStatusChanged event route
            // to OnNetworkStatusChanged. The receiver is registered on the application context,
            // and OnDestroy undoes all three steps.
            _networkConnectionStatusUpdate = new NetworkConnectionStatusUpdate();
            _networkConnectionStatusUpdate.OnNetworkStatusChanged += OnNetworkStatusChanged;
            Application.Context.RegisterReceiver(_networkConnectionStatusUpdate, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));

            NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;


            // The null-coalescing turns a missing extra into an empty string, which leads to the
            // "NA" title below.
            scannedAssetCode = Intent.GetStringExtra(AssetScanActivity.INTENT_KEY_ASSET_CODE) ?? string.Empty;
            if (!string.IsNullOrEmpty(scannedAssetCode))
            {
                SetHeaderTitle(AppGlobal.Resources.GetString("asset_code") + " " + scannedAssetCode);
            }
            else
            {
                SetHeaderTitle(AppGlobal.Resources.GetString("asset_code") + " NA");
            }

            SetHeaderBackgroundColor(Resource.Color.All_header, null);

            // Views must be looked up before the property fetch starts, because
            // OnPropertiesFetched writes to propertyDropDown and the Get List button.
            initViews();
            SetupPropertyTextDropBox();
            SetupBuildingTextDropBox();
            SetupFloorTextDropBox();
            SetupSuiteTextDropBox();

            // Offline at creation: a non-cancelable dialog whose OK closes this screen and opens
            // Home. In that case the property list is never requested.
            if (!AppGlobal.IsOnline())
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetCancelable(false);
                builder.SetTitle(AppGlobal.Resources.GetString("no_internet_create_warning"));
                builder.SetPositiveButton(AppGlobal.Resources.GetString("OK"),
                            (s, e) =>
                            {
                                Finish();
                                StartActivity(typeof(Home));
                            });
                builder.Show();
            }
            else
            {
                SetupPropertySpinner();

            }
            // selectedEquipIndex is still -1 at this point, so this call disables Assign.
            updateAssignButtonState();
        }

        /// <summary>
        /// Only disconnect events matter; a reconnect is ignored.
        /// </summary>
        private void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs networkStatusChangedEventArgs)
        {
            if (networkStatusChangedEventArgs.isConnect)
                return;

            showNetworkError();
        }

        private void initViews()
        {

            getListBtn = FindViewById<Button>(Resource.Id.btn_get_list);
            getListBtn.Click += OnGetListClicked;
            getListBtn.Text = AppGlobal.Resources.GetString("get_list");

            assignBtn = FindViewById<Button>(Resource.Id.btn_assign);
            assignBtn.Click += AssignSelectedEquipment;
            assignBtn.Text = AppGlobal.Resources.GetString("Assign_Asset_Code");

            equipmentListview = FindViewById<ListView>(Resource.Id.list_view_equip);


            noEquipFoundLabel = FindViewById<TextView>(Resource.Id.label_no_record_found);
            noEquipFoundLabel.Text = AppGlobal.Resources.GetString("No_Records_Found");
        }

        /// <summary>
        /// Sends the selected row's equipment ID with the scanned code and passes the SaveResult to
        /// OnEquipmentAssigned. It relies on Assign being enabled only while selectedEquipIndex
        /// points into equipmentList.
        /// </summary>
        private void AssignSelectedEquipment(object sender, EventArgs e)
        {
            // Records an analytics event, with the current online state, before the assignment
            // request is made.
            AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("UA-00000000-0", 10)
                                        .TrackEvent(AnalyticsConstants.Events.ASSIGN_ASSET_CODE, string.Empty, AppGlobal.IsOnline());
            UiHelper.DataBindAsync(this,
                                      Data.Equipments.AssignAssetCodeToEquipment(
                                          equipmentList[selectedEquipIndex].ID, scannedAssetCode),
                                      OnEquipmentAssigned);
        }

        private void updateAssignButtonState()
        {
            if (selectedEquipIndex >= 0)
            {
                assignBtn.Enabled = true;
            }
            else
            {
                assignBtn.Enabled = false;
            }
        }

        private void OnGetListClicked(object sender, EventArgs e)
        {
            GetEquipmentList();
        }

        private void SetupPropertyTextDropBox()
        {
            propertyDropDown = FindViewById<PropertyPicker>(Resource.Id.account_code_picker_assign);
            propertyLabel = FindViewById<TextView>(Resource.Id.label_property);
            propertyLabel.Text = AppGlobal.Resources.GetString("Property").ToUpper();
        }

        private void SetupBuildingTextDropBox()
        {
            buildingDropDown = FindViewById<ASpinner>(Resource.Id.building_picker);
            buildingLabel = FindViewById<TextView>(Resource.Id.label_building);
            buildingLabel.Text = AppGlobal.Resources.GetString("BUILDING").ToUpper();

            // isAutoHideFilters starts false, so by default the building picker keeps the
            // visibility set by the layout.
            if (isAutoHideFilters)
            {
                buildingDropDown.Visibility = ViewStates.Gone;
                buildingLabel.Visibility = ViewStates.Gone;
            }
        }

        private void SetupFloorTextDropBox()
        {
            floorDropDown = FindViewById<ASpinner>(Resource.Id.floor_picker);
            floorLabel = FindViewById<TextView>(Resource.Id.label_floor);
            floorLabel.Text = AppGlobal.Resources.GetString("FLOOR").ToUpper();

            if (isAutoHideFilters)
            {
                floorDropDown.Visibility = ViewStates.Gone;
                floorLabel.Visibility = ViewStates.Gone;
            }
        }

        private void SetupSuiteTextDropBox()
        {
            suiteDropDown = FindViewById<ASpinner>(Resource.Id.suite_picker);
            suiteLabel = FindViewById<TextView>(Resource.Id.label_suite);
            suiteLabel.Text = AppGlobal.Resources.GetString("Suite").ToUpper();
        }

        private void SetupPropertySpinner()
        {
            // Asynchronous fetch of the WO module's properties; OnPropertiesFetched receives the
            // result.
            UiHelper.DataBindAsync(this, Data.Areas.GetPropertyList(Module.WO), OnPropertiesFetched);
        }

        /// <summary>
        /// Binds the property list and selects the caller's property when one was passed, otherwise
        /// the globally selected property. PropertyLoaded then starts the building fetch. A null or
        /// empty result leaves the picker unbound, and Get List is disabled.
        /// </summary>
        private void OnPropertiesFetched(IEnumerable<GenericListView> result)
        {
            if (result != null && result.Count() > 0)
            {
                var adapter = GetAdapter(result.ToList());
                propertyDropDown.Adapter = adapter;
                if (receivedeLocationFilter != null && receivedeLocationFilter.propertyId > 0)
                {
                    propertyDropDown.SetSelection(GetPositionByPropertyId(propertyDropDown, (int)receivedeLocationFilter.propertyId));
                }
                else
                {
                    propertyDropDown.SetSelection(GetPositionByPropertyId(propertyDropDown, AppGlobal.SelectedPropertyID));
                }
                PropertyLoaded();
            }
            updateGetListButtonState();
        }

        /// <summary>
        /// Linear search of the adapter for the item with the given ID. It returns 0 for the first
        /// item, for an ID that isn't found and when there is no adapter, so an unknown ID silently
        /// selects the first entry. Example: with IDs [5, 9, 12], ID 9 gives 1 and ID 7 gives 0.
        /// </summary>
        private int GetPositionByPropertyId(PropertyPicker picker, int propertyID)
        {
            if (picker.Adapter == null) return 0;
            var adapter = (ArrayAdapter<GenericListView>)picker.Adapter;

            for (int i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ID == propertyID) { return i; }
            }
            return 0;
        }

        /// <summary>
        /// Same search as GetPositionByPropertyId, but for ASpinner pickers. In the building, floor
        /// and suite lists, position 0 is the "All" entry, so an unknown ID falls back to All.
        /// </summary>
        private int GetPositionById(ASpinner picker, int id)
        {
            if (picker.Adapter == null) return 0;
            var adapter = (ArrayAdapter<GenericListView>)picker.Adapter;

            for (int i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ID == id) { return i; }
            }
            return 0;
        }


        /// <summary>
        /// Every dialog here registers this activity as its cancel listener; cancelling does
        /// nothing.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
        }

        /// <summary>
        /// Requests the buildings of the currently selected property; OnLoadBuildings binds them.
        /// </summary>
        private void UpdateRequestTypeBuildingTenantSpinners()
        {
            UiHelper.DataBindAsync(this, Data.Areas.GetBuildingList(propertyDropDown.SelectedProperty.ID), OnLoadBuildings);
        }

        /// <summary>
        /// Always prepends an "All buildings" entry with ID 0, even when the result is null or
        /// empty. Preselection order is: the caller's building if given; otherwise, when exactly
        /// one real building exists (list count 2), that building at position 1; otherwise All at
        /// position 0. Example: a result of [B7] gives [All, B7] and selects B7.
        /// </summary>
        private void OnLoadBuildings(IEnumerable<GenericListView> result)
        {

            buildingDropDown.Visibility = ViewStates.Visible;
            if (doShowLabels)
            {
                buildingLabel.Visibility = ViewStates.Visible;
            }
            List<GenericListView> buildings = new List<GenericListView>();
            GenericListView all = new GenericListView
            {
                ID = 0,
                Name = AppGlobal.Resources.GetString("AllBuildings"),
            };
            buildings.Add(all);
            if (result != null && result.Count() > 0)
            {
                buildings = buildings.Concat(result.ToList()).ToList();
            }

            var adapter = GetAdapter(buildings);
            buildingDropDown.Adapter = adapter;
            if (receivedeLocationFilter != null && receivedeLocationFilter.buildingId > 0)
            {
                buildingDropDown.SetSelection(GetPositionById(buildingDropDown, (int)receivedeLocationFilter.buildingId));
            }
            else if (buildings.Count() == 2)
            {
                buildingDropDown.SetSelection(1);
            }
            ((ArrayAdapter)buildingDropDown.Adapter).NotifyDataSetChanged();
        }

        /// <summary>
        /// Wraps the list in an ArrayAdapter that uses the platform's simple spinner layouts for
        /// both the closed view and the dropdown. ClearAdapter and the position lookups depend on
        /// this adapter type.
        /// </summary>
        private ArrayAdapter<GenericListView> GetAdapter(List<GenericListView> request)
        {
            var adapter = new ArrayAdapter<GenericListView>(
                this, global::Android.Resource.Layout.SimpleSpinnerItem, request);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        #endregion

        #region Activity state management

        /// <summary>
        /// Selection handlers are attached here and detached in OnPause, so picker changes are not
        /// handled while paused.
        /// </summary>
        protected override void OnResume()
        {
            ScreenName = AnalyticsConstants.Screens.ASSIGN_ASSET_CODE;
            base.OnResume();
            // paused is cleared before the offline check below, otherwise showNetworkError would
            // return without showing anything.
            paused = false;
            SetHeaderBackgroundColor(Resource.Color.All_header, null);

            propertyDropDown.PropertyChanged += OnPropertyChanged;
            buildingDropDown.SelectionMade += OnBuildingSelected;
            floorDropDown.SelectionMade += OnFloorSelected;
            suiteDropDown.SelectionMade += OnSuiteSelected;

            if (!AppGlobal.IsOnline())
            {
                showNetworkError();
            }
        }

        /// <summary>
        /// Does nothing while paused. Any earlier network alert is dismissed first, so repeated
        /// disconnect events leave a single dialog. OK closes this screen and starts Home with
        /// ClearTop; the dialog cannot be cancelled.
        /// </summary>
        private void showNetworkError()
        {
            if (paused) return;
            this.RunOnUiThread(() =>
            {
                if (alert != null) { alert.Dismiss(); }
                alert = new AlertDialog.Builder(this)
                    .SetTitle(AppGlobal.Resources.GetString("Error").ToUpper())
                    .SetMessage(AppGlobal.Resources.GetString("no_internet"))
                    .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) =>
                    {
                        Finish();
                        Intent intent = new Intent(this, typeof(Home));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        StartActivity(intent);
                    })
                    .SetOnCancelListener(this)
                    .SetCancelable(false)
                    .Create();
                alert.Show();

            });
        }

        /// <summary>
        /// A suite change invalidates the current results: the list is cleared and Assign disabled,
        /// then the not-found label is hidden again.
        /// </summary>
        private void OnSuiteSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            clearAndRestListview();
            showEquipmentNotFoundLabel(false);
        }

        /// <summary>
        /// Clearing receivedeLocationFilter here means the caller's preselection applies only while
        /// the screen is first shown.
        /// </summary>
        protected override void OnPause()
        {
            propertyDropDown.PropertyChanged -= OnPropertyChanged;
            buildingDropDown.SelectionMade -= OnBuildingSelected;
            floorDropDown.SelectionMade -= OnFloorSelected;
            suiteDropDown.SelectionMade -= OnSuiteSelected;
            receivedeLocationFilter = null;

            base.OnPause();
            paused = true;
        }

        /// <summary>
        /// Mirrors the registrations made in OnCreate; the receiver must be unregistered on the
        /// same application context.
        /// </summary>
        protected override void OnDestroy()
        {
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;
            _networkConnectionStatusUpdate.OnNetworkStatusChanged -= OnNetworkStatusChanged;
            Application.Context.UnregisterReceiver(_networkConnectionStatusUpdate);
            base.OnDestroy();
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Property ID 0 is treated as having no property: the building and floor pickers are shown
        /// and all three lower lists are emptied. Any other property goes through PropertyLoaded to
        /// fetch its buildings. Label colours are reset to black at the end.
        /// </summary>
        private void OnPropertyChanged(object sender, Mellatra.Android.Controls.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            clearAndRestListview();

            if (propertyDropDown.SelectedProperty.ID == 0)
            {
                ShowSpinnerWithLabel(buildingDropDown, buildingLabel, true);
                ShowSpinnerWithLabel(floorDropDown, floorLabel, true);

                ClearAdapter(buildingDropDown);
                ClearAdapter(floorDropDown);
                ClearAdapter(suiteDropDown);
            }
            else
            {
                PropertyLoaded();
            }

            showEquipmentNotFoundLabel(false);
            ResetAll();
        }

        /// <summary>
        /// Makes the building picker (and its label, when doShowLabels is set) visible before
        /// starting the building fetch.
        /// </summary>
        private void PropertyLoaded()
        {
            if (doShowLabels)
            {
                buildingLabel.Visibility = ViewStates.Visible;
            }
            buildingDropDown.Visibility = ViewStates.Visible;

            UpdateRequestTypeBuildingTenantSpinners();
        }

        private void ResetAll()
        {
            ResetErrorText();
        }

        /// <summary>
        /// Reloads floors for the chosen building. Suites are not reloaded here; only
        /// OnFloorSelected loads them.
        /// </summary>
        private void OnBuildingSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            clearAndRestListview();
            UpdateFloorData();
            showEquipmentNotFoundLabel(false);
        }

        private void OnFloorSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            clearAndRestListview();
            UpdateSuiteData();

            showEquipmentNotFoundLabel(false);
        }

        /// <summary>
        /// Loads floors for the building picker's SelectedItemId. It prepends an "All floors" entry
        /// with ID 0 and preselects the caller's floor if one was given.
        /// </summary>
        private void UpdateFloorData()
        {
            var buildingId = (int)buildingDropDown.SelectedItemId;
            UiHelper.DataBindAsync(this, Data.Areas.GetFloorList(buildingId, Module.WO), x =>
            {
                List<GenericListView> floors = new List<GenericListView>();
                GenericListView all = new GenericListView
                {
                    ID = 0,
                    Name = AppGlobal.Resources.GetString("AllFloors")
                };
                floors.Add(all);
                if (x.Any())
                {
                    floors = floors.Concat(x.ToList()).ToList();
                }

                var adapter = GetAdapter(floors);
                floorDropDown.Adapter = adapter;
                // Remember filtering. Set pre-difine values
                if (receivedeLocationFilter != null && receivedeLocationFilter.floorId > 0)
                {
                    floorDropDown.SetSelection(GetPositionById(floorDropDown, (int)receivedeLocationFilter.floorId));
                }
                adapter.NotifyDataSetChanged();

                // x counts only the real floors, not the All entry. With fewer than two there is
                // no choice beyond All and a single floor, so the picker keeps its visibility (or
                // hides when auto-hide is on) and the steps below are skipped. Example: one
                // returned floor gives [All, F1] and returns here.
                if (x.Count() < 2)
                {
                    if (isAutoHideFilters)
                    {
                        floorDropDown.Visibility = ViewStates.Gone;
                        floorLabel.Visibility = ViewStates.Gone;
                    }
                    return;
                }

                if (doShowLabels)
                {
                    floorLabel.Visibility = ViewStates.Visible;
                }
                floorDropDown.Visibility = ViewStates.Visible;
            });

        }

        /// <summary>
        /// Reloads suites for the selected building and floor. The "All suites" entry (ID 0) is
        /// created before the fetch, and the results are appended to it in the callback.
        /// </summary>
        private void UpdateSuiteData()
        {
            List<GenericListView> suitesList = new List<GenericListView>();

            GenericListView all = new GenericListView
            {
                ID = 0,
                Name = AppGlobal.Resources.GetString("ALLSuites"),
            };
            suitesList.Add(all);
            var buildingId = (int)buildingDropDown.SelectedItemId;
            // Floor is sent by its display name rather than an ID; the All entry (ID 0) becomes
            // the "-1" value instead.
            var floorId = floorDropDown.SelectedItemId == 0 ? allFloorsSuites : floorDropDown.SelectedItemName;
            UiHelper.DataBindAsync(this, Data.Areas.GetSuiteList(buildingId, floorId, Module.WO), x =>
            {
                if (x.Any())
                {
                    suitesList = suitesList.Concat(x.ToList()).ToList();
                }
                var floorsAdapter = GetAdapter(suitesList);
                suiteDropDown.Adapter = floorsAdapter;
                floorsAdapter.NotifyDataSetChanged();

                // With fewer than two real suites, the caller's suite is not preselected and the
                // picker stays on All.
                if (x.Count() < 2)
                {
                    return;
                }

                // Remember filtering. Set pre-difine values
                if (receivedeLocationFilter != null && receivedeLocationFilter.suiteId > 0)
                {
                    if (suiteDropDown.Adapter != null && !suiteDropDown.Adapter.IsEmpty)
                    {
                        int suitePosition = GetPositionById(suiteDropDown, (int)receivedeLocationFilter.suiteId);

                        suiteDropDown.SetSelection(suitePosition);
                    }
                }
            });


        }


        /// <summary>
        /// Restores all four filter labels to black text.
        /// </summary>
        private void ResetErrorText()
        {
            ResetDefaultMode(propertyLabel);
            ResetDefaultMode(buildingLabel);
            ResetDefaultMode(floorLabel);
            ResetDefaultMode(suiteLabel);
        }

        private void ResetDefaultMode(TextView textView)
        {
            textView.SetTextColor(Color.Black);
        }

        #endregion

        #region Controls state management

        /// <summary>
        /// Empties the spinner's existing adapter in place rather than replacing it; a spinner with
        /// no adapter is left alone. The cast expects the ArrayAdapter that GetAdapter creates.
        /// </summary>
        private void ClearAdapter(Spinner a)
        {
            if (a.Adapter != null)
            {
                ((ArrayAdapter)a.Adapter).Clear();
                ((ArrayAdapter)a.Adapter).NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The label follows the spinner only when doShowLabels is set; UiHelper.ToVisibility turns
        /// the flag into a ViewStates value.
        /// </summary>
        private void ShowSpinnerWithLabel(ASpinner spinner, TextView label, bool show = true)
        {
            if (doShowLabels)
            {
                label.Visibility = UiHelper.ToVisibility(show, true);
            }
            spinner.Visibility = UiHelper.ToVisibility(show, true);
        }
        #endregion

        #region Fetching data from service

        /// <summary>
        /// Clears the selection and disables Assign before the request, so Assign stays off until a
        /// row of the new results is chosen. Property and building are sent as IDs, while floor and
        /// suite are sent by name, or as "-1" when All (ID 0) is selected. Example: All floors and
        /// suite "S2" sends Floor "-1" and Suite "S2".
        /// </summary>
        private void GetEquipmentList()
        {
            selectedEquipIndex = -1;
            updateAssignButtonState();
            EquipmentSearchParameters request = new EquipmentSearchParameters();
            request.PropertyId = propertyDropDown.SelectedProperty.ID;
            request.BuildingId = (int)buildingDropDown.SelectedItemId;
            if (floorDropDown.SelectedItemId == 0)
            {
                request.Floor = allFloorsSuites;
            }
            else
            {
                request.Floor = floorDropDown.SelectedItemName;
            }

            if (suiteDropDown.SelectedItemId == 0)
            {
                request.Suite = allFloorsSuites;
            }
            else
            {
                request.Suite = suiteDropDown.SelectedItemName;
            }
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.SearchEquipments(request.PropertyId, request.BuildingId, request.Floor, request.Suite), OnLoadEquipmentList);
        }

        /// <summary>
        /// Only the first error key is checked. "AssetCodeAlreadyAssigned" gets its own dialog,
        /// which goes back on OK; any other key gets a generic message that keeps the user on this
        /// screen.
        /// </summary>
        private void OnEquipmentAssigned(Employees.Api.Models.SaveResult obj)
        {
            if (obj.Success)
            {
                showEquipmentAssignSuccess();
            }
            else
            {
                string firstKey = obj.Errors.Keys.ElementAt(0);
                if (firstKey.Equals("AssetCodeAlreadyAssigned"))
                {
                    showAssetCodeAlreadyAssignedError();
                }
                else
                {
                    showEquipmentAssignError();
                }

            }
        }

        /// <summary>
        /// "Scan another" stores the full property, building, floor and suite selection in
        /// locationFilter and returns it as a JSON extra with Result.Ok, so the caller can reopen
        /// this screen on the same location. "Home" starts Home with ClearTop.
        /// </summary>
        private void showEquipmentAssignSuccess()
        {
            this.RunOnUiThread(() =>
            {
                new AlertDialog.Builder(this)
                    .SetMessage(AppGlobal.Resources.GetString("asset_code_assign_success"))
                    .SetPositiveButton(AppGlobal.Resources.GetString("scan_another"), (a, s) =>
                    {
                        updateFilterItem(LocationFilter.FilterType.SUITE);
                        var result = new Intent();

                        if (locationFilter != null)
                        {
                            result.PutExtra(SEND_RESULT_KEY, JsonConvert.SerializeObject(locationFilter));
                            SetResult(Result.Ok, result);
                            Finish();
                        }
                        else
                        {
                            SetResult(Result.Canceled, result);
                        }
                        OnBackPressed();
                    }).SetNegativeButton(AppGlobal.Resources.GetString("Home"), (s, e) =>
                     {
                         goToHome();
                     })
                    .SetOnCancelListener(this)
                    .SetCancelable(false).Create().Show();
            });
        }

        private void showEquipmentAssignError()
        {
            this.RunOnUiThread(() =>
            {
                new AlertDialog.Builder(this)
                    .SetMessage(AppGlobal.Resources.GetString("asset_code_unable_to_assign"))
                    .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, s) => { })
                    .SetCancelable(false)
                    .SetOnCancelListener(this)
                    .Create().Show();
            });
        }

        private void showAssetCodeAlreadyAssignedError()
        {
            this.RunOnUiThread(() =>
            {
                new AlertDialog.Builder(this)
                    .SetMessage(AppGlobal.Resources.GetString("asset_code_already_assigned"))
                    .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, s) => { OnBackPressed(); })
                    .SetCancelable(false)
                    .SetOnCancelListener(this)
                    .Create().Show();
            });
        }

        private void goToHome()
        {
            Intent intent = new Intent(this, typeof(Home));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// Results are shown only when the code is Normal; any other code leaves the list and the
        /// label unchanged. A non-empty list replaces equipmentList and gets a new adapter bound to
        /// this activity. An empty list clears the view and shows the not-found label.
        /// </summary>
        private void OnLoadEquipmentList(EquipmentSearchResult result)
        {
            Equipment[] list = null;
            if (result.Code == EquipmentSearchResultCode.Normal)
            {
                if (result.EquipmentList.Any())
                {
                    list = result.EquipmentList.ToArray();
                    equipmentList = list;
                    equipmentsListAdapter = new EquipmentsListAdapter(this, list);
                    equipmentListview.Adapter = equipmentsListAdapter;
                    showEquipmentNotFoundLabel(false);
                }
                else
                {
                    clearAndRestListview();
                    showEquipmentNotFoundLabel(true);
                }
            }
        }

        /// <summary>
        /// Selection callback from IListenEquipmentSelection. pos is stored as an index into
        /// equipmentList, and Assign is enabled when it is zero or more.
        /// </summary>
        public void equipmentSelected(int pos)
        {
            selectedEquipIndex = pos;
            updateAssignButtonState();
        }

        #endregion

        /// <summary>
        /// Drops the adapter and the selection and disables Assign; equipmentList itself is kept.
        /// It shows the not-found label, which most callers hide again right after.
        /// </summary>
        private void clearAndRestListview()
        {
            equipmentsListAdapter = null;
            selectedEquipIndex = -1;
            equipmentListview.Adapter = null;
            showEquipmentNotFoundLabel(true);
            updateAssignButtonState();
        }

        /// <summary>
        /// Hides with Invisible rather than Gone, so the label keeps its layout space.
        /// </summary>
        private void showEquipmentNotFoundLabel(bool show)
        {
            if (show)
                noEquipFoundLabel.Visibility = ViewStates.Visible;
            else
                noEquipFoundLabel.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Get List is enabled only once the property picker has a non-empty adapter. This check
        /// runs only after the property fetch.
        /// </summary>
        private void updateGetListButtonState()
        {
            if (propertyDropDown != null && propertyDropDown.Adapter != null && !propertyDropDown.Adapter.IsEmpty)
            {
                enableGetListButton(true);
            }
            else
            {
                enableGetListButton(false);
            }
        }

        private void enableGetListButton(bool enable)
        {
            if (enable)
                getListBtn.Enabled = true;
            else
                getListBtn.Enabled = false;
        }
        /// <summary>
        /// Builds a new LocationFilter holding every level down to the given type; deeper levels
        /// keep their defaults. Only SUITE is used here, and it copies all four levels. Building,
        /// floor and suite hold the pickers' SelectedItemId values, which the preselection code
        /// later looks up by ID.
        /// </summary>
        private void updateFilterItem(LocationFilter.FilterType type)
        {
            locationFilter = new LocationFilter();
            switch (type)
            {
                case LocationFilter.FilterType.PROPERTY:
                    locationFilter.propertyId = propertyDropDown.SelectedProperty.ID;
                    break;
                case LocationFilter.FilterType.BUILDING:
                    locationFilter.propertyId = propertyDropDown.SelectedProperty.ID;
                    locationFilter.buildingId = buildingDropDown.SelectedItemId;
                    break;
                case LocationFilter.FilterType.FLOOR:
                    locationFilter.propertyId = propertyDropDown.SelectedProperty.ID;
                    locationFilter.buildingId = buildingDropDown.SelectedItemId;
                    locationFilter.floorId = floorDropDown.SelectedItemId;
                    break;
                case LocationFilter.FilterType.SUITE:
                    locationFilter.propertyId = propertyDropDown.SelectedProperty.ID;
                    locationFilter.buildingId = buildingDropDown.SelectedItemId;
                    locationFilter.floorId = floorDropDown.SelectedItemId;
                    locationFilter.suiteId = suiteDropDown.SelectedItemId;
                    break;
            }
        }
    }
}
