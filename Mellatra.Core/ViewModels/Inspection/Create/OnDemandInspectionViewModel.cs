/*
 * Drives the screen for creating an on-demand inspection through cascading pickers: property
 * first, then buildings and templates, then floors. A shared placeholder entry with ID 0 stands
 * for "nothing chosen" at each level. Selecting a property starts the building and template loads,
 * each list setter selects its first entry, and choosing a building starts the floor load. Create
 * turns the selections into ScheduleCreateArgs and sends them; the same args are written to and
 * read from the state bundle, so a restored screen rebuilds its selections through
 * LoadFromScheduleArgs.
 */
using Acr.UserDialogs;
using AS.Google.Analytics.Droid;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Cirrious.MvvmCross.ViewModels;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Mellatra.Core.ViewModels.Inspection.Create
{
    public class OnDemandInspectionViewModel : BaseViewModel
    {
        #region Service

        private readonly IAreaRepository areaRepository;
        private readonly IInspectionRepository inspectionRepository;
        private readonly IInspectionTemplateRepository inspectionTemplateRepository;
        private readonly IInspectionTaskRepository inspectionTaskRepository;
        private GoogleAnalyticsTracker googleAnalyticsTracker;

        #endregion

        #region Properties

        private IEnumerable<GenericListView> templates;
        private GenericListView selectedTemplate;
        private IEnumerable<GenericListView> properties;
        private GenericListView selectedProperty;
        private IEnumerable<GenericListView> buildings;
        private GenericListView prevSelectedProperty;
        private GenericListView selectedBuilding;
        private bool showBuildings;
        private bool enableTempaltes;
        private IEnumerable<GenericListView> floors;
        private GenericListView selectedFloor;
        private string locationDetails;
        private string generalInspectionNotes;
        private int timeTakenInMin;
        private string timeTakenString;
        /// <summary>
        /// Placeholder entry: it heads the property and template lists and seeds empty building and
        /// floor lists. Several checks compare against this exact instance to tell "nothing chosen"
        /// apart from a real entry.
        /// </summary>
        private GenericListView emptyListView = new GenericListView { ID = 0, Name = string.Empty };

       

        #endregion

        #region Constructor

        public OnDemandInspectionViewModel(IInspectionRepository inspectionRepository,
          IInspectionTaskRepository inspectionTaskRepository, IInspectionTemplateRepository inspectionTemplateRepository, IAreaRepository areaRepository,
          ISystemServices systemServices)
            : base(systemServices)
        {
            this.areaRepository = areaRepository;
            this.inspectionRepository = inspectionRepository;
            this.inspectionTaskRepository = inspectionTaskRepository;
            this.inspectionTemplateRepository = inspectionTemplateRepository;

            // One tracker instance is fetched here and reused for both the screen view and the
            // create event.
            googleAnalyticsTracker = GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10);
        }

        public void Init() { 
        }

        public override void IsResumed() {

            base.IsResumed();
            googleAnalyticsTracker.TrackScreenView("PI Create", AppGlobal.IsOnline());
        }
        #endregion

        #region Base View Model implementation

        public override string Title { get { return this["CREATE_INSPECTION"]; } }

        public override async void Start()
        {
            base.Start();
              
            // When offline, the error dialog is awaited, then an ExitMessage is published for this
            // view model and nothing is loaded.
            if (!oq.IsOnline)
            {
                await DisplayErrorDialogAsync(this["No_internet_connection_cannot_create_inspection"], "");
                oq.Messenger.Publish<ExitMessage>(new ExitMessage(this));
                return;
            }

            IsLoading = true;

            // Buildings and Floors get placeholder lists before properties load, so ShowFloors,
            // which enumerates Floors, has a list to read. No building or floor is selected yet,
            // because SelectedProperty and SelectedBuilding are still null.
            Buildings = new List<GenericListView> { emptyListView };
            Floors = new List<GenericListView> { emptyListView };
            await GetProperties();

            IsLoading = false;
        }

        protected override async void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Restores the ScheduleCreateArgs written by SaveStateToBundle and replays them onto
            // the pickers.
            var schedule = state.Read<ScheduleCreateArgs>();
            await LoadFromScheduleArgs(schedule);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            var scheduleArgs = SaveToScheduleArgs();
            bundle.Write(scheduleArgs);
        }

        #endregion

        #region Data Bindings


        public IEnumerable<GenericListView> Templates
        {
            get
            {
                return templates;
            }
            set
            {
                templates = value;
                RaisePropertyChanged("Templates");
                // After GetTemplates the first entry is the placeholder, so each property change
                // resets the chosen template to none.
                SelectedTemplate = Templates.FirstOrDefault();
            }
        }

        public GenericListView SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }
            set
            {
                selectedTemplate = value;
                RaisePropertyChanged("SelectedTemplate");
            }
        }

        public IEnumerable<GenericListView> Properties
        {
            get
            {
                return properties;
            }
            set
            {
                properties = value;
                RaisePropertyChanged("Properties");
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

                prevSelectedProperty = selectedProperty;
                selectedProperty = value;
                RaisePropertyChanged("SelectedProperty");

                // A real property starts GetBuildings and GetTemplates without awaiting them, so
                // their lists and first-entry selections arrive after the setter returns. The
                // placeholder instead hides buildings and resets both floor and template to the
                // placeholder.
                if (selectedProperty != emptyListView)
                {
               
                    GetBuildings(SelectedProperty.ID);
                    ShowBuildings = true;

                    GetTemplates(SelectedProperty.ID);
                    EnableTemplates = true;
                }
                else
                {
              
                    ShowBuildings = false;
                    SelectedFloor = emptyListView;
                 
                    SelectedTemplate = emptyListView;
                    EnableTemplates = false;
                }

                RaisePropertyChanged("EnableTemplates");
                RaisePropertyChanged("SelectedTemplate");
                // The chosen id is remembered in oq.SelectedPropertyId, which GetProperties uses
                // to preselect the same property later; ResetAll sets it back to 0.
                oq.SelectedPropertyId = value.ID;
            }
        }

        public IEnumerable<GenericListView> Buildings
        {
            get
            {
                return buildings;
            }
            set
            {
                buildings = value;
                RaisePropertyChanged("Buildings");

                if (SelectedProperty != null)
                {
                    // An empty building list selects the placeholder, and the SelectedBuilding
                    // setter then passes its ID 0 to GetFloors.
                    var building = Buildings.FirstOrDefault();
                    SelectedBuilding = building ?? emptyListView;
                }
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
                selectedBuilding = value;
                RaisePropertyChanged("SelectedBuilding");
                // Every building change, including a change to the placeholder, starts a floor
                // load without awaiting it.
                GetFloors(SelectedBuilding.ID);
            }
        }

        public bool ShowBuildings
        {
            get
            {
                // Stays false while the placeholder property is selected, whatever the flag holds.
                return showBuildings && SelectedProperty != emptyListView;
            }
            set
            {
                showBuildings = value;
                RaisePropertyChanged("ShowBuildings");
                // ShowFloors depends on ShowBuildings, so both are announced.
                RaisePropertyChanged("ShowFloors");
            }
        }

        public bool EnableTemplates
        {
            get
            {
                // Templates are enabled only for a real property (ID not 0) and only when the flag
                // is set.
                return SelectedProperty.ID != 0 && enableTempaltes;
            }
            set
            {
                enableTempaltes = value;
                RaisePropertyChanged("EnableTempalte");
            }
        }

        public IEnumerable<GenericListView> Floors
        {
            get
            {
                return floors;
            }
            set
            {
                floors = value;
                RaisePropertyChanged("Floors");

                if (SelectedBuilding != null)
                {
                    var floor = Floors.FirstOrDefault();
                    // An empty floor list leaves the previous floor selected.
                    if (floor != null) SelectedFloor = floor;
                }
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
                selectedFloor = value;
                RaisePropertyChanged("SelectedFloor");
            }
        }

        public bool ShowFloors
        {
            get
            {
                // A floor list holding only entries with ID 0, such as the seeded placeholder
                // list, keeps floors hidden even when buildings show.
                return Floors.Any(x => x.ID > 0) && ShowBuildings;
            }
        }

        public ICommand Reset
        {
            get
            {
                return new MvxCommand(ResetAll);
            }
        }

        public ICommand Create
        {
            get
            {
                return new MvxCommand(SaveSchedule);
            }
        }

        public string LocationDetails
        {
            get
            {
                return locationDetails;
            }
            set
            {
                locationDetails = value;
                RaisePropertyChanged("LocationDetails");
            }
        }

        public string GeneralInspectionNotes
        {
            get
            {
                return generalInspectionNotes;
            }
            set
            {
                generalInspectionNotes = value;
                RaisePropertyChanged("GeneralInspectionNotes");
            }
        }

        public int TimeTakenInMin
        {
            get
            {
                return timeTakenInMin;
            }
            set
            {
                timeTakenInMin = value;
                RaisePropertyChanged("TimeTakenInMin");
                // Keeps TimeTakenString in step with the minute count.
                ConvertTimeTakenString();
            }
        }

        public string TimeTakenString
        {
            get
            {
                return timeTakenString;
            }
            set
            {
                timeTakenString = value;
                RaisePropertyChanged("TimeTakenString");
            }
        }

        public ICommand SetPropertyList {

            get {
                return new MvxCommand(() =>  SetProperties());
            }
        }

        #endregion

        #region Private Helpers

        private async Task GetBuildings(int propertyId)
        {
            Buildings = await areaRepository.GetBuildingList(propertyId);
        }

        private async Task GetFloors(int buildingId)
        {
                Floors = await areaRepository.GetFloorList(buildingId, Module.TR);

            // Announced after the list is replaced, because ShowFloors is computed from Floors and
            // has no setter.
            RaisePropertyChanged("ShowFloors");
        }

        private async Task GetTemplates(int propertyId)
        {
            var result = (await inspectionTemplateRepository.GetTemplatesByPropertyId(propertyId)).ToList();
            // The placeholder goes first so the Templates setter selects no template by default.
            result.Insert(0, emptyListView);
            Templates = result;
        }

        private async Task GetProperties()
        {
            
            var props = (await areaRepository.GetPropertyList(Module.PI)).ToList();
            props.Insert(0, emptyListView);
            // Preselects the remembered property if it is in the list, otherwise the placeholder.
            // Properties is assigned first so the selection belongs to the bound list, and
            // selecting it triggers the building and template loads.
            var selectedProp = props.FirstOrDefault(x => x.ID == oq.SelectedPropertyId) ?? emptyListView;
            Properties = props;
            SelectedProperty = selectedProp;
        }

        private async void SaveSchedule()
        {
            IsLoading = true;

            var schedule = SaveToScheduleArgs();

            try
            {
                // Only on success are ForceSync awaited and the create event tracked; ToCoreResult
                // then decides what the user sees.
                var createResult = await inspectionRepository.CreateOnDemand(schedule);

                if (createResult.Success) {

                    await inspectionTaskRepository.ForceSync();

                    googleAnalyticsTracker.TrackEvent("PI Event", "PI Create", AppGlobal.IsOnline());
                }
                
                var result = createResult.ToCoreResult(null);

                IsLoading = false;

                // A valid result opens the confirmation screen and closes this one; otherwise the
                // errors are joined one per line into a single alert.
                if (result.IsValid)
                {
                    this.ShowViewModel<CreateConfirmationViewModel>();

                    Close(this);
                }
                else
                {
                    var errorMsg = string.Empty;
                    result.Errors.Each(err => {

                        // A Building error is left out of the message while the placeholder
                        // property is selected.
                        if (err.Key == "Building" && selectedProperty == emptyListView) return;
                        errorMsg += err.Value + Environment.NewLine;
                    });

                    await oq.UserDialogService.AlertAsync(errorMsg, this["Error_Creating_Inspection"]);
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                // Any exception clears loading, logs the template and building ids from the args,
                // and shows the stack trace in a dialog.
                Log.Error(ex, "CreateOnDemand Inspection Failed TemplateId={TemplateId} BuildingId={BuildingId}", schedule.TemplateId, schedule.BuildingId);
                DisplayErrorDialog(ex.StackTrace, "Exception caught when saving");
            }
        }

        private void ConvertTimeTakenString()
        {
            // Dividing by 60d and flooring gives whole hours. For example, 135 minutes yields 2
            // and 15, shown as 2, the "hr" resource, a space, 15 and the "mins" resource.
            var hour = Math.Floor(TimeTakenInMin / 60d);
            var minutes = TimeTakenInMin % 60;

            TimeTakenString = hour + this["hr"] + " " + minutes + this["mins"];
        }

        public async Task SetProperties() {

                // Properties are fetched again only when the list holds just the placeholder, for
                // example after an earlier load returned no properties.
                if (Properties.Count() == 1 && Properties.First() == emptyListView)
                {
                    IsLoading = true;
                    await GetProperties();
                    IsLoading = false;
                }
        }

        #endregion

        #region Schedule Arg

        private ScheduleCreateArgs SaveToScheduleArgs()
        {

            // Without a building the default area id is 0; otherwise the repository supplies the
            // building's default area.
            var defaultAreaId = SelectedBuilding == null ? 0 : areaRepository.GetDefaultAreaIdByBuilding(SelectedBuilding.ID);

            var areaIds = new List<int>();
            // The floor is sent only when it differs from that default area. Picking the default
            // area sends an empty AreaIds list, and so does the placeholder floor when no building
            // is chosen, since both ids are then 0.
            if (SelectedFloor != null && defaultAreaId != SelectedFloor.ID) {

                areaIds.Add(SelectedFloor.ID);
            }

            // Null text fields are sent as empty strings. The schedule is on demand, assigned to
            // the current user's employee id, with one day to complete and the entered minutes as
            // the estimate.
            return new ScheduleCreateArgs
            {
                PropertyId = SelectedProperty.ID,
                BuildingId = SelectedBuilding == null ? 0 : SelectedBuilding.ID,
                AreaIds = areaIds,
                Frequency = Mellatra.Model.Inspections.ScheduleFrequencyType.OnDemand,
                LocationDetails = LocationDetails ?? string.Empty,
                GeneralInspectionNote = GeneralInspectionNotes ?? string.Empty,
                TemplateId = SelectedTemplate.ID,
                EmployeeAssignedId = AppGlobal.User.EmployeeID,
                DaysToComplete = 1,
                EstimatedCompletionTimeInMinutes = TimeTakenInMin,
            };
        }

        private async Task LoadFromScheduleArgs(ScheduleCreateArgs args)
        {
            // A fresh restore has no properties yet, so the placeholder building and floor lists
            // are seeded first, as in Start.
            if (Properties == null)
            {
                Buildings = new List<GenericListView> { emptyListView };
                Floors = new List<GenericListView> { emptyListView };
            }

            // Properties are reloaded when missing or when a property was saved; a PropertyId of 0
            // then matches the placeholder at index 0.
            if (Properties == null || args.PropertyId > 0)
            {
                await GetProperties();
            }

            SelectedProperty = Properties.FirstOrDefault(x => x.ID == args.PropertyId);
            // The setter has already started these loads, but they are awaited here so the saved
            // building and template can be matched in the refreshed lists.
            if (SelectedProperty != emptyListView)
            {
                await GetBuildings(SelectedProperty.ID);
                await GetTemplates(SelectedProperty.ID);
            }
            // Falls back to the placeholder when the saved building is not in the list, then
            // awaits its floors before matching the first saved area id, which is 0 when none was
            // saved.
            SelectedBuilding = Buildings.FirstOrDefault(x => x.ID == args.BuildingId) ?? emptyListView;
            await GetFloors(SelectedBuilding.ID);
            SelectedFloor = Floors.FirstOrDefault(x => x.ID == args.AreaIds.FirstOrDefault());
            // Template matching is skipped if no template list was ever loaded.
            if (Templates != null) SelectedTemplate = Templates.FirstOrDefault(x => x.ID == args.TemplateId);
            LocationDetails = args.LocationDetails;
            GeneralInspectionNotes = args.GeneralInspectionNote;
            TimeTakenInMin = args.EstimatedCompletionTimeInMinutes;

        }

        #endregion

        #region Reset logic

        private void ResetAll()
        {

            Floors = new List<GenericListView> { emptyListView };
            LocationDetails = string.Empty;
            GeneralInspectionNotes = string.Empty;
            // Order matters here. Setting TimeTakenInMin to 0 rewrites TimeTakenString, so the
            // string is cleared after it, and selecting the placeholder property afterwards hides
            // buildings and resets the floor and template.
            TimeTakenInMin = 0;
            TimeTakenString = string.Empty;
            // Forgetting the remembered property keeps GetProperties from preselecting it again.
            oq.SelectedPropertyId = 0;
            SelectedProperty = emptyListView;
            SelectedTemplate = emptyListView;
            ShowBuildings = false;
        }

        #endregion
    }
}
