/*
 * Shows the template sections of one inspection, one floor at a time. Start fetches the inspection
 * and its floors and selects the first floor. If there are no floors, it uses a single entry for
 * the building's default area instead. Selecting a floor, either at start or through SelectFloor,
 * reloads that floor's sections. An UpdateInspectionMessage reloads the inspection and the current
 * floor's sections but keeps the floor list. Tapping a section opens the task list with the ids,
 * the building details and a JSON list of all the displayed sections.
 */
using AS.Google.Analytics.Droid;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.Repositories;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Views.Inspections;
using Serilog;
using System;
using System.Linq;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public class InspectionSectionListViewModel : BaseInspectionViewModel
    {
        private readonly IInspectionTaskRepository inspectionTaskRepository;
        private readonly IInspectionTemplateRepository inspectionTemplateRepository;
        private readonly IAreaRepository areaRepository;
        /// <summary>
        /// Holds only sections that have tasks, with DisplaySequence numbered from 1 in list order.
        /// </summary>
        private IList<SectionListItemViewModel> sections;
        private IList<GenericListView> floors;
        private string _locationText;
        /// <summary>
        /// Must be set before SelectedSection runs or RetrieveSection is called, because both read
        /// its ID; FetchInspectionAndFloors sets it during Start.
        /// </summary>
        private GenericListView selectedFloor;
        private bool initialLoad = true;

        public InspectionSectionListViewModel(
            IInspectionRepository inspectionRepository,
            IInspectionTaskRepository inspectionTaskRepository,
            IInspectionTemplateRepository inspectionTemplateRepository, 
            IAreaRepository areaRepository, ISystemServices systemServices) : base(inspectionRepository, systemServices)
        {
            this.inspectionTaskRepository = inspectionTaskRepository;
            this.inspectionTemplateRepository = inspectionTemplateRepository;
            this.areaRepository = areaRepository;
            // The handler returns the Task from UpdateInspection, so each published message
            // triggers a refresh that keeps the current floor.
            this.updateInspectionToken = this._systemServices.Messenger.Subscribe<UpdateInspectionMessage>(
                    (x) => this.UpdateInspection(x));
        }

        public void Init(string inspectionId, string title)
        {
            this.Init(inspectionId);

            this.Title = title;

            // The command is created in Init, so Init must run before the view binds SelectFloor.
            this.SelectFloor = new MvxCommand<GenericListView>(
                (x) => this.FloorSelected(x));
        }

        public override async void Start()
        {
            base.Start();
            // Passing true loads the floor list and selects the first floor; this is async void,
            // so Start returns at this await.
            await this.FetchInspectionAndFloors(true);
        }

        public override void IsResumed()
        {
            base.IsResumed();
            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("PI Sections", AppGlobal.IsOnline());
        }

        public override void IsDestroyed()
        {
            if (this.updateInspectionToken != null)
            {
                this._systemServices.Messenger.Unsubscribe<UpdateInspectionMessage>(this.updateInspectionToken);
                this.updateInspectionToken = null;
            }

            base.IsDestroyed();
        }

        /// <summary>
        /// Settable override, filled from the title navigation parameter in Init.
        /// </summary>
        public override string Title { get; set; }

        public IList<SectionListItemViewModel> Sections
        {
            get
            {
                return this.sections;
            }
            set
            {
                this.sections = value;
                this.RaisePropertyChanged("Sections");
            }
        }

        public IList<GenericListView> Floors
        {
            get
            {
                return this.floors;
            }
            set
            {
                this.floors = value;
                this.RaisePropertyChanged("Floors");
            }
        }

        public string LocationText
        {
            get
            {
                return this._locationText;
            }
            set
            {
                this._locationText = value;
                this.RaisePropertyChanged(() => LocationText);
            }
        }

        public GenericListView SelectedFloor
        {
            get
            {
                return this.selectedFloor;
            }
            set
            {
                this.selectedFloor = value;
                this.RaisePropertyChanged("SelectedFloor");
            }
        }

        public ICommand SelectFloor
        {
            get;
            private set;
        }

        public ICommand SelectedSection
        {
            get
            {
                // A new command is built on every read. When it runs, it turns all currently
                // displayed sections into id and name pairs and passes them as JSON so the task
                // list knows the section order. The selected floor's ID becomes the area id.
                return new MvxCommand<SectionListItemViewModel>(
                    (x) => {

                        var sections = this.Sections.Select(y => new GenericListView() { 
                            ID=y.SectionItem.TemplateSectionId,
                            Name=y.TemplateWithSequence
                        }).ToList();

                        this.ShowViewModel<InspectionTaskListViewModel>(new Dictionary<string, string>()
                        {
                            { "inspectionId", this.inspectionId.ToString() },
                            { "sectionId", x.SectionItem.TemplateSectionId.ToString() },
                            { "sectionTitle", x.TemplateWithSequence },
                            { "areaId", this.SelectedFloor.ID.ToString() },
                            { "buildingId", this.Inspection.BuildingID.ToString() },
                            { "buildingName", this.Inspection.BuildingName },
                            { "sections", JsonConvert.SerializeObject(sections) },
                            { "displaySectionSequence", x.DisplaySequence.ToString() }
                        });
                    });
            }
        }

        protected override async Task UpdateInspection(UpdateInspectionMessage msg)
        {
            // Passing false keeps the floor list and the selected floor and reloads only the
            // inspection and that floor's sections.
            await this.FetchInspectionAndFloors(false);
        }

        /// <summary>
        /// When floor is selected this event fires. Data updates after the event are stored in fields.
        /// And then the view will render what's stored in the fields.
        /// </summary>
        private async Task FloorSelected(GenericListView floor)
        {
            // The floor is stored before the sections load, because RetrieveSection reads
            // SelectedFloor.ID.
            this.SelectedFloor = floor;
            await this.RetrieveSection();
        }

        /// <summary>
        /// Fetches the sections of the selected floor that have tasks, numbered in display order.
        /// </summary>
        private async Task RetrieveSection()
        {
            var list = await this.inspectionTemplateRepository.GetSections(this.inspectionId, this.SelectedFloor.ID);
            var displaySectionNum = 1;
            var displaySections = new List<SectionListItemViewModel>();
            foreach (var section in list)
            {
                // Sections with no tasks, counting N/A ones, are skipped and use no number.
                // Example: task counts 3, 0, 2 give two items numbered 1 and 2.
                if (section.TaskCountIncludingNA > 0)
                {
                    displaySections.Add(new SectionListItemViewModel(this._systemServices)
                    {
                        SectionItem = section,
                        DisplaySequence = displaySectionNum
                    });

                    displaySectionNum++;
                }
               
            }
            // The list is assigned whole through the setter, so the view gets a single change
            // notification.
            this.Sections = displaySections;
        }

        private async Task FetchInspectionAndFloors(bool fetchFloors)
        {
            try
            {
                var inspection = await this.FetchInspection();

                if (inspection == null)
                    return;

                // Only the initial load fetches floors and selects the first one; refreshes reuse
                // the selected floor.
                if (fetchFloors)
                {
                    var floorList = (await this.inspectionTaskRepository.GetAllFloors(this.inspectionId)).ToList();

                    if (floorList.Any())
                    {
                        this.Floors = floorList;
                        this.LocationText = floorList.First().Name;
                    }
                    else //IF No Floor Entered, Set Floor = Location
                    {
                        // With no floors, the building's default area stands in as the only floor,
                        // named after the building. Later section and task queries therefore still
                        // get a valid area id.
                        int areaid = this.areaRepository.GetDefaultAreaIdByBuilding(this.inspection.BuildingID);

                        this.Floors = new List<GenericListView>() { //make floor list = location
                            new GenericListView{ID = areaid, Name = this.inspection.BuildingName }
                        };
                        this.LocationText = this.inspection.BuildingName;
                    }

                    // Both branches above leave Floors non-empty here, so FirstOrDefault returns a
                    // real floor.
                    await this.FloorSelected(this.Floors.FirstOrDefault()); //set Selected Floor = First Floor in floor list
                }
                else
                {
                    await this.RetrieveSection();
                }

                // Runs after the sections are loaded, so the inherited binding step sees the
                // refreshed inspection.
                await this.FinishBindingInspection();
            }
            catch (Exception ex)
            {
                // Failures are logged with the inspection id and shown in a dialog with the
                // message and stack trace. They are not rethrown.
                Log.Error(ex, "FetchInspectionAndFloors Failed InspectionID={InspectionId}", this.inspectionId);
                this.DisplayErrorDialog(ex.Message + Environment.NewLine + ex.StackTrace, "Error");
            }
        }

    }
}
