/*
 * Drives the first step of sending a notification: the user narrows recipients through cascading
 * property, building, floor and tenant lists, and chooses whether contacts and employees (by role)
 * receive it. Each list starts with an "all" row of ID 0. Picking a value in one list reloads the
 * list below it from the repositories asynchronously, and the building, floor and tenant loads
 * then select their first row, which cascades further. The formLoading flag stops the property and
 * building setters from also reloading every list beneath them while the form is being filled or
 * reset. Next validates the choices, serialises them as CommunicationCriteria JSON and opens
 * EmergencyMessageView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.ViewModels.Communication
{
    public class CriteriaView : BaseViewModel
    {
        private IAreaRepository areaRepository;
        private ITenantRepository tenantRepository;
        private IEnumerable<GenericListView> properties;
        private IEnumerable<GenericListView> buildings;
        private IEnumerable<GenericListView> floors;
        private IEnumerable<GenericListView> tenants;
        private IEnumerable<EmployeeRoleSelection> roles;
        /// <summary>
        /// The four "all" rows share ID 0, the same value the repository calls receive when a level
        /// has no selection, and these same instances are reused on every reload and reset.
        /// </summary>
        private GenericListView allProperty = new GenericListView { ID = 0, Name = AppGlobal.Resources.GetString("AllProperties") };
        private GenericListView allBuilding = new GenericListView { ID = 0, Name = AppGlobal.Resources.GetString("AllBuildings") };
        private GenericListView allFloor = new GenericListView { ID = 0, Name = AppGlobal.Resources.GetString("AllFloors") };
        private GenericListView allTenant = new GenericListView { ID = 0, Name = AppGlobal.Resources.GetString("AllTenants") };
        private GenericListView selectedProperty;
        private GenericListView selectedBuilding;
        private GenericListView selectedFloor;
        private GenericListView selectedTenant;
        /// <summary>
        /// True from construction until LoadProperties has applied its selection, and again during
        /// ResetAll and a resume refresh; while set, changing property or building reloads only the
        /// next list down rather than every list beneath it.
        /// </summary>
        private bool formLoading;
        private bool sendToContacts;
        private bool sendToEmployees;
        /// <summary>
        /// Held from IsResumed until IsPaused so the RefreshCriteriaMessage subscription can be
        /// removed again.
        /// </summary>
        private MvxSubscriptionToken refreshToken;

        /// <summary>
        /// Seeding each list with only its "all" row gives the bindings a row to show before any
        /// repository result arrives.
        /// </summary>
        public CriteriaView(IAreaRepository areaRepo, ITenantRepository tenantRepo, ISystemServices systemServices)
            : base(systemServices)
        {
            areaRepository = areaRepo;
            tenantRepository = tenantRepo;
            formLoading = true;
            Properties = new List<GenericListView> { allProperty };
            Buildings = new List<GenericListView> { allBuilding };
            Floors = new List<GenericListView> { allFloor };
            Tenants = new List<GenericListView> { allTenant };
        }

        public override void Start()
        {
            base.Start();

            InitializeFields();
        }

        public override void IsResumed()
        {
            // On the first resume formLoading is still true from the constructor, so only later
            // resumes reset the dropdowns; those resets keep the recipient toggles, since
            // onlyDropDowns is true.
            if (!formLoading)
            {
                formLoading = true;
                InitializeFields(true);
            }

            // Properties are reloaded on every resume; the continuation restores the property last
            // stored in AppGlobal.SelectedPropertyID and then clears formLoading.
            LoadProperties();

            // A refresh message resets toggles, dropdown selections and roles, unlike the
            // dropdown-only reset above.
            refreshToken = Messenger.SubscribeOnMainThread<RefreshCriteriaMessage>(x =>
            {
                InitializeFields();
            });
        }

        public override void IsPaused()
        {
            // Pairs with the subscription made in IsResumed, so messages are not handled while the
            // view is paused.
            Messenger.Unsubscribe<RefreshCriteriaMessage>(refreshToken);
        }

        #region Properties

        public override string Title
        {
            get { return AppGlobal.Resources.GetString("SendNotificationStep1"); }
        }

        public string PropertyLabel
        {
            get { return AppGlobal.Resources.GetString("Property").ToUpper(); }
        }

        public string BuildingLabel
        {
            get { return AppGlobal.Resources.GetString("BUILDING").ToUpper(); }
        }

        public string FloorLabel
        {
            get { return AppGlobal.Resources.GetString("FLOOR").ToUpper(); }
        }

        public string TenantLabel
        {
            get { return AppGlobal.Resources.GetString("Tenant").ToUpper(); }
        }

        public string EmployeeLabel
        {
            get { return AppGlobal.Resources.GetString("EMPLOYEE_ROLES"); }
        }

        public string ResetLabel
        {
            get { return AppGlobal.Resources.GetString("RESET"); }
        }

        public string NextLabel
        {
            get { return AppGlobal.Resources.GetString("Next_Button").ToUpper(); }
        }

        public string SendToContactsLabel
        {
            get { return AppGlobal.Resources.GetString("SEND_TO_CONTACTS"); }
        }

        public string SendToEmployeesLabel
        {
            get { return AppGlobal.Resources.GetString("SEND_TO_EMPLOYEES"); }
        }

        public bool SendToContacts
        {
            get { return sendToContacts; }
            set
            {
                sendToContacts = value;
                RaisePropertyChanged(() => SendToContacts);
            }
        }

        public bool SendToEmployees
        {
            get { return sendToEmployees; }
            set
            {
                sendToEmployees = value;
                RaisePropertyChanged(() => SendToEmployees);
            }
        }
        public IEnumerable<EmployeeRoleSelection> Roles
        {
            get { return roles; }
            set
            {
                roles = value;
                RaisePropertyChanged(() => Roles);
            }
        }
        public IEnumerable<GenericListView> Properties
        {
            get { return properties; }
            set
            {
                properties = value;
                RaisePropertyChanged(() => Properties);
            }
        }

        public IEnumerable<GenericListView> Buildings
        {
            get { return buildings; }
            set
            {
                buildings = value;
                RaisePropertyChanged(() => Buildings);
            }
        }

        public IEnumerable<GenericListView> Floors
        {
            get { return floors; }
            set
            {
                floors = value;
                RaisePropertyChanged(() => Floors);
            }
        }

        public IEnumerable<GenericListView> Tenants
        {
            get { return tenants; }
            set
            {
                tenants = value;
                RaisePropertyChanged(() => Tenants);
            }
        }

        public GenericListView SelectedProperty
        {
            get
            {
                return selectedProperty;
            }
            set
            {
                // Assigning the current selection again is ignored, so no reloads are triggered.
                if (selectedProperty == value)
                    return;

                selectedProperty = value;
                // Stored globally so LoadProperties can restore this choice on a later resume;
                // value must not be null here, since its ID is read directly.
                AppGlobal.SelectedPropertyID = value.ID;
                
                LoadBuildings();
                // Buildings always reload; floors and tenants are reloaded here only outside form
                // loading, because during loading the building and floor setters reach them
                // through the cascade.
                if (!formLoading)
                {
                    LoadFloors();
                    LoadTenants();
                }
                
                RaisePropertyChanged(() => SelectedProperty);
            }
        }

        public GenericListView SelectedBuilding
        {
            get
            {
                return selectedBuilding;
            }
            set
            {
                if (selectedBuilding == value)
                    return;

                selectedBuilding = value;
                LoadFloors();

                // During loading, tenants are left to the floor reload above: LoadFloors selects a
                // floor, and the floor setter loads tenants.
                if (!formLoading)
                    LoadTenants();

                RaisePropertyChanged(() => SelectedBuilding);
            }
        }

        public GenericListView SelectedFloor
        {
            get
            {
                return selectedFloor;
            }
            set
            {
                if (selectedFloor == value)
                    return;

                selectedFloor = value;
                // Tenants reload on every floor change, whatever formLoading says.
                LoadTenants();

                RaisePropertyChanged(() => SelectedFloor);
            }
        }

        public GenericListView SelectedTenant
        {
            get
            {
                return selectedTenant;
            }
            set
            {
                if (selectedTenant == value)
                    return;

                selectedTenant = value;

                RaisePropertyChanged(() => SelectedTenant);
            }
        }

        public ICommand Reset
        {
            get { return new MvxCommand(ResetAll); }
        }

        public ICommand Next
        {
            get
            {
                // The command parameter is not used; the criteria come from the current
                // selections.
                return new MvxCommand<CommunicationCriteria>(item =>
                {
                    if (Validate())
                    {
                        // IDs of 0 come from the "all" rows. With employees off, DispatchRoles
                        // keeps only entries whose Role is None; a Roles list built by
                        // LoadEmployeeRoles has none of those, so the array is then empty.
                        var nav = new CommunicationCriteria
                        {
                            AreaID = SelectedFloor.ID,
                            BuildingID = SelectedBuilding.ID,
                            PropertyID = SelectedProperty.ID,
                            TenantID = SelectedTenant.ID,
                            DispatchRoles = sendToEmployees ? Roles.Where(x => x.Selected).Select(x => x.Role).ToArray() : Roles.Where(x => x.Role == EmployeeRole.None).Select(x => x.Role).ToArray(),
                            SendToContact = SendToContacts,
                        };

                        var json = JsonConvert.SerializeObject(nav);

                        // The criteria travel to the next screen as a JSON string under the key
                        // nav.
                        ShowViewModel<EmergencyMessageView>(new { nav = json });
                    }
                });
            }
        }

        #endregion

        #region Show ViewModel

        private void LoadProperties()
        {
            // Module.Emergency is passed to the property query. The all-properties row is put
            // first; a stored SelectedPropertyID of 5 selects the row with ID 5, falling back to
            // all properties when that row is absent or the ID is 0.
            areaRepository.GetPropertyList(Module.Emergency)
                .ContinueWith(x =>
                {
                    var result = x.Result.ToList();
                    result.Insert(0, allProperty);
                    Properties = result;
                    GenericListView to = allProperty;

                    if (AppGlobal.SelectedPropertyID > 0)
                    {
                        to = Properties.FirstOrDefault(y => y.ID == AppGlobal.SelectedPropertyID);
                        to = to ?? allProperty;
                    }


                    SelectedProperty = to;
                    // Cleared only after SelectedProperty is set, so that assignment still runs
                    // with loading behaviour.
                    formLoading = false;
                });
        }

        private void LoadBuildings()
        {
            // A null property selection is sent as ID 0.
            areaRepository.GetBuildingList(selectedProperty == null ? 0 : selectedProperty.ID)
                .ContinueWith(x =>
                {
                    var result = x.Result.ToList();
                    result.Insert(0, allBuilding);
                    Buildings = result;
                    // Selecting the first row, the all-buildings row, runs the building setter and
                    // so reloads floors.
                    SelectedBuilding = Buildings.First();
                });
        }

        private void LoadFloors()
        {

            areaRepository.GetFloorList(selectedBuilding == null ? 0 : selectedBuilding.ID, Module.TR)
                .ContinueWith(x =>
                {
                    List<GenericListView> floorsList;
                    // The repository's first floor stands in as the all-floors row: it keeps its
                    // own ID but takes allFloor's label and stays at index 0. Only an empty result
                    // falls back to the allFloor instance.
                    if (x.Result.Any())
                    {
                        floorsList = x.Result.ToList();
                        var floor = floorsList.ElementAt(0);
                        floor.Name = allFloor.Name;
                        floorsList.RemoveAt(0);
                        floorsList.Insert(0, floor);
                    }
                    else
                    {
						floorsList = new List<GenericListView> { allFloor };
                    }
                    Floors = floorsList;
                    // Selecting that first row reloads tenants through the floor setter.
                    SelectedFloor = Floors.First();
                });
        }

        private void LoadTenants()
        {
            // IsLoading is cleared whether or not the query failed; on a fault the tenant list and
            // selection are left as they were.
            IsLoading = true;
            tenantRepository.GetByPropertyBuildingFloor(selectedProperty == null ? 0 : selectedProperty.ID, selectedBuilding == null ? 0 : selectedBuilding.ID, selectedFloor == null ? 0 : selectedFloor.ID)
                .ContinueWith(x =>
                {
                    IsLoading = false;
                    if (x != null && !x.IsFaulted)
                    {
                        var result = x.Result.ToList();
                        result.Insert(0, allTenant);
                        Tenants = result;
                        SelectedTenant = Tenants.First();
                    }
                });
        }

        private void LoadEmployeeRoles()
        {
            // Every EmployeeRole except None and All becomes a row, checked by default and ordered
            // by its name; each call replaces Roles, discarding earlier checks.
            var roleVals = Enum.GetValues(typeof(EmployeeRole));

            var roles = ((EmployeeRole[])roleVals).Where(r => r != EmployeeRole.None && r != EmployeeRole.All);

            this.Roles = roles.Select(x => new EmployeeRoleSelection
            {
                Role = x,
                Description = x.ToString(),
				Selected = true
            }).OrderBy(x => x.Description).ToList();
        }

        #endregion

        private void ResetAll()
        {
            // formLoading is raised so resetting the property reloads only buildings;
            // InitializeFields then resets toggles, building, floor, tenant and roles.
            formLoading = true;
            SelectedProperty = allProperty;
            InitializeFields();
            formLoading = false;
        }

        private void InitializeFields(bool onlyDropDowns = false)
        {
            // onlyDropDowns keeps the contact and employee toggles; roles are rebuilt in either
            // case. Each assignment goes through a setter, so building and floor changes start
            // their reloads unless the value is already selected.
            if (!onlyDropDowns)
            {
                SendToContacts = true;
                SendToEmployees = true;
            }
            SelectedBuilding = allBuilding;
            SelectedFloor = allFloor;
            SelectedTenant = allTenant;
            LoadEmployeeRoles();
        }

        private bool Validate()
        {
            // Messages are accumulated so every problem shows in one dialog; for example, with
            // contacts off, employees on and no role checked, only the second message is added and
            // false is returned.
            string msg = "";

            if (!SendToContacts && !SendToEmployees)
            {
                msg = msg + this["At_least_one_recipient_must_be_selected"] + Environment.NewLine;
            }
            if (SendToEmployees && !Roles.Any(x => x.Selected))
            {
                msg = msg + this["No_employee_role_recipient_selected"] + Environment.NewLine;
            }
            if (msg.Any())
            {
                DisplayErrorDialog(msg, this["Validation_Error"]);
                return false;
            }

            return true;
        }
    }
}
