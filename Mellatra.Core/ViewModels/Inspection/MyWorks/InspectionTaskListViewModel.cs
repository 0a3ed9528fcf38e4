/*
 * Drives the screen that lists and rates the tasks of one inspection section within one area. Init
 * reads string navigation parameters and builds the commands; once the base class binds the
 * inspection, FinishBindingInspection loads the template's scale definitions and SetupTasks fills
 * the task list. Each task is then watched weakly, so a change to its rating or correction flag is
 * written back through the task repository. Messenger subscriptions made in the constructor
 * rebuild the list when the inspection is updated or a work order is created, and IsDestroyed
 * publishes an update and drops them.
 */
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Cirrious.MvvmCross.ViewModels;


using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;
using Mellatra.Core.Infrastructure;
using Cirrious.CrossCore.UI;
using Newtonsoft.Json;
using Mellatra.SharedLib;
using AS.Google.Analytics.Droid;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public class InspectionTaskListViewModel : BaseInspectionViewModel
    {
        #region constants
        /// <summary>
        /// Repositories supplied by dependency injection; tasks are loaded and saved through the
        /// first, scale definitions come from the second, and floor names and default areas from
        /// the third.
        /// </summary>
        readonly IInspectionTaskRepository inspectionTaskRepository;
        readonly IInspectionTemplateRepository inspectionTemplateRepository;
        readonly IAreaRepository areaRepository;
        #endregion

        #region variables
        int sectionId;
        int areaId;
        int buildingId;
        string buildingName;
        int displaySectionSequence;
        InspectionTaskViewModel selectedItem;
        MvxSubscriptionToken doneCreateWorkOrderToken;
        string applyAllTitle;
        private string _taskSequence;
        private string _taskTitle;
        IList<InspectionTaskViewModel> _inspectionTasks;
        IEnumerable<GenericListView> sections;
        GenericListView selectedSection;
        IEnumerable<ScaleDefinitionVM> scaleDefinitions;
        /// <summary>
        /// Holds the weak subscriptions to the current tasks' PropertyChanged events; SetupTasks
        /// replaces it with a new list on every rebuild.
        /// </summary>
        ICollection<MvxNotifyPropertyChangedEventSubscription> taskChangeSubscriptions = null;
        #endregion

        #region constructor/destructor
        public InspectionTaskListViewModel(
            IInspectionRepository inspectionRepository,
            IInspectionTaskRepository inspectionTaskRepository,
            IInspectionTemplateRepository inspectionTemplateRepository,
            IAreaRepository areaRepository,
            ISystemServices systemServices)
            : base(inspectionRepository, systemServices)
        {
            this.inspectionTaskRepository = inspectionTaskRepository;
            this.inspectionTemplateRepository = inspectionTemplateRepository;
            this.areaRepository = areaRepository;

            // Both tokens are kept so IsDestroyed can unsubscribe; updateInspectionToken is a
            // field of the base class.
            updateInspectionToken = oq.Messenger.Subscribe<UpdateInspectionMessage>(x => UpdateInspection(x));
            doneCreateWorkOrderToken = oq.Messenger.Subscribe<DoneCreatWorkOrderForInspectionMessage>(x => DoneCreateWorkOrderForInspection(x));
        }

        public void Init(string inspectionId, string sectionId,
            string sectionTitle,
            string areaId, string buildingId, string buildingName,
            string sections, string displaySectionSequence)
        {
            // The base Init runs first so inspectionId is set before the commands below read it.
            Init(inspectionId);

            // Convert.ToInt32 returns 0 for a null string and throws on non-numeric text, so every
            // id must arrive as a number.
            this.areaId = Convert.ToInt32(areaId);
            this.sectionId = Convert.ToInt32(sectionId);
            this.buildingId = Convert.ToInt32(buildingId);
            this.buildingName = buildingName;
            this.ApplyAllTitle = sectionTitle;
            this.displaySectionSequence = Convert.ToInt32(displaySectionSequence);

            Sections = JsonConvert.DeserializeObject<IEnumerable<GenericListView>>(sections);
            // First throws if no section in the JSON list has the incoming section id.
            this.SelectedSection = this.sections.Where(x => x.ID == this.sectionId).First();
            SelectTask = new MvxCommand<InspectionTaskViewModel>(x =>
                {
                    // Navigation parameters must be strings, so the task id and scale definitions
                    // travel as JSON.
                    var data = new Dictionary<string, string>
                        {
                            {"inspectionId", this.inspectionId.ToString()},
                            {"taskId", JsonConvert.SerializeObject(x.InspectionTaskId)},
                            {"scaleDefinitions", JsonConvert.SerializeObject(this.ScaleDefinitions)},
                            {"sectionTitle", this.ApplyAllTitle},
                            {"displaySectionSequence", this.displaySectionSequence.ToString()}
                        };

                    ShowViewModel<InspectionTaskDetailViewModel>(data);
                });

            this.SelectSection = new MvxCommand<GenericListView>(x =>
                {
                    // Passing the chosen id makes SetupTasks switch section and renumber it, not
                    // just reload.
                    this.SetupTasks(x.ID);
                });

            this.ShowApplyAll = new MvxCommand(() =>
            {
                var data = new Dictionary<string, string>
                                                    {
                                                        {"inspectionId", this.inspectionId.ToString()},
                                                        {"sectionTitle", this.ApplyAllTitle},
                                                        {"sectionId", this.sectionId.ToString()},
                                                        {"areaId", this.areaId.ToString()},
                                                        {"scaleDefinitions", JsonConvert.SerializeObject(this.ScaleDefinitions)}
                                                    };
                ShowViewModel<InspectionApplyAllTasksViewModel>(data);
            });

            UpdateTaskRating = new MvxCommand<InspectionTaskViewModel>(async (x) => await UpdateLocalTaskRating(x));
        }

        public override void Start()
        {
            IsLoading = true;

            base.Start();
            var floorAreaId = this.areaRepository.GetDefaultAreaIdByBuilding(this.buildingId);
            // When the area is the building's default area the building name is shown, otherwise
            // the floor name.
            this.Title = floorAreaId == this.areaId ? this.buildingName : this.areaRepository.GetFloorName(this.areaId);

            IsLoading = false;
        }

        public override void IsResumed()
        {
            base.IsResumed();
            GoogleAnalyticsTracker.GetInstance("UA-00000000-0", 10).TrackScreenView("PI Tasks", AppGlobal.IsOnline());
        }

        public override void IsDestroyed()
        {
            // The update is published before this screen's own subscriptions are removed, so other
            // inspection screens can refresh after leaving this list.
            oq.Messenger.Publish(new UpdateInspectionMessage(this));

            if (updateInspectionToken != null)
            {
                oq.Messenger.Unsubscribe<UpdateInspectionMessage>(updateInspectionToken);
                updateInspectionToken = null;
            }

            if (this.doneCreateWorkOrderToken != null)
            {
                oq.Messenger.Unsubscribe<DoneCreatWorkOrderForInspectionMessage>(this.doneCreateWorkOrderToken);
            }

            if (taskChangeSubscriptions != null)
            {
                taskChangeSubscriptions = null;
            }

            base.IsDestroyed();
        }

        #endregion

        #region properties
        public string ApplyAllTitle
        {
            get { return this.applyAllTitle; }
            private set
            {
                if (this.applyAllTitle != value)
                {
                    this.applyAllTitle = value;

                    // TaskSequence and TaskTitle have no setters; they are split out of the
                    // section title here, which is why all three properties are announced
                    // together.
                    oq.DataFormattingProvider.ParseNumericListItem(value, out this._taskSequence, out this._taskTitle);

                    RaisePropertyChanged("ApplyAllTitle");
                    RaisePropertyChanged("TaskSequence");
                    RaisePropertyChanged("TaskTitle");
                }
            }
        }

        public string TaskSequence
        {
            get { return this._taskSequence; }
        }

        public string TaskTitle
        {
            get { return this._taskTitle; }
        }

        public IList<InspectionTaskViewModel> InspectionTasks
        {
            get { return _inspectionTasks; }
            set
            {
                _inspectionTasks = value;
                RaisePropertyChanged("InspectionTasks");
            }
        }

        public IEnumerable<GenericListView> Sections
        {
            get { return sections; }
            set
            {
                sections = value;
                RaisePropertyChanged("Sections");
            }
        }

        public GenericListView SelectedSection
        {
            get { return this.selectedSection; }
            set
            {
                selectedSection = value;
                RaisePropertyChanged("SelectedSection");
            }
        }

        public IEnumerable<ScaleDefinitionVM> ScaleDefinitions
        {
            get { return scaleDefinitions; }
            set
            {
                this.scaleDefinitions = value;
                RaisePropertyChanged("ScaleDefinitions");
                RaisePropertyChanged("Scale");
                RaisePropertyChanged("MaxRatingNum");
            }
        }

        /// <summary>
        /// One less than the number of definitions, so five definitions give a Scale of 4; null
        /// until definitions are loaded.
        /// </summary>
        public int? Scale { get { return (ScaleDefinitions == null) ? null : (int?)(ScaleDefinitions.Count() - 1); } }

        public int MaxRatingNum
        {
            // Counts only definitions that carry a value; unlike Scale it does not guard against
            // ScaleDefinitions being null.
            get { return ScaleDefinitions.Count(x => x.Value != null); }
        }

        public ICommand SelectTask { get; private set; }
        public ICommand SelectSection { get; private set; }
        public ICommand ShowApplyAll { get; private set; }
        public ICommand UpdateTaskRating { get; private set; }

        public InspectionTaskViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                this.selectedItem = value;
                // A change is announced only for a non-null item, so clearing the selection does
                // not notify bindings.
                if (this.selectedItem != null)
                    RaisePropertyChanged("SelectedItem");
            }
        }
        #endregion

        protected override async Task FinishBindingInspection()
        {
            await base.FinishBindingInspection();
            // Scale definitions must be in place before SetupTasks, because it copies them into
            // every task.
            this.ScaleDefinitions = await inspectionTemplateRepository.GetScaleDefinitionList(this.Inspection.TemplateID);
            SetupTasks();
        }

        protected override async Task UpdateInspection(UpdateInspectionMessage msg)
        {
            // The list is rebuilt only when the inspection can be fetched again.
            var inspection = await FetchInspection();

            if (inspection != null)
            {
                this.SetupTasks();

                // FinishBindingInspection reloads the scale definitions and builds the task list
                // again with them.
                await FinishBindingInspection();
            }
        }

        #region event handlers
        async private void DoneCreateWorkOrderForInspection(DoneCreatWorkOrderForInspectionMessage msg)
        {
            // Reacts only while the selected task has no work order, marked by -1; the task is
            // re-read to see whether one was created.
            if (this.SelectedItem != null && this.SelectedItem.WorkOrderId == -1)
            {
                var task = await inspectionTaskRepository.GetInspecttionTaskById(this.SelectedItem.InspectionTaskId);

                if (task != null && task.WorkOrderId.HasValue)
                {
                    this.SetupTasks();
                    // Clearing the selection does not notify bindings, because the setter
                    // announces only non-null values.
                    this.SelectedItem = null;
                }
            }
        }
        #endregion

        #region helper methods
        async void
            SetupTasks(int newSectionId = 0)
        {
            // A positive id means a section switch; 0, the default, reloads the current section
            // with its current number.
            if (newSectionId > 0)
            {
                this.sectionId = newSectionId;
                for (int i = 0; i < this.sections.Count(); i++)
                {
                    if (this.sections.ElementAt(i).ID == newSectionId)
                    {
                        // The section number is its 1-based position in the list, so picking the
                        // third section gives 3.
                        this.displaySectionSequence = i + 1;
                        this.SelectedSection = sections.ElementAt(i);
                    }
                }

                if (this.SelectedSection != null)
                {
                    // Setting the title also re-parses TaskSequence and TaskTitle through the
                    // ApplyAllTitle setter.
                    this.ApplyAllTitle = this.SelectedSection.Name;
                }
            }

            this.taskChangeSubscriptions = new List<MvxNotifyPropertyChangedEventSubscription>();

            // Tasks are fetched by the inspection, section and area currently held in the fields,
            // so the assignments above must run first.
            var tasks = (await inspectionTaskRepository.GetList(inspectionId, sectionId, areaId)).ToList();
            var taskList = new List<InspectionTaskViewModel>();
            var displayTaskSequence = 1;
            foreach (var task in tasks)
            {
                task.SectionSequence = displaySectionSequence;
                task.ScaleDefinitions = this.ScaleDefinitions;
                // InitialLoad stays true while the task's fields are filled and is cleared only
                // after the list is published.
                task.InitialLoad = true;
                task.InitialConversionOfNotApplicable();
                // Tasks are numbered 1, 2, 3 in the order the repository returns them.
                task.TaskSequence = displayTaskSequence;
                taskList.Add(task);
                ++displayTaskSequence;
            }
            this.InspectionTasks = taskList;


            foreach (var task in this.InspectionTasks)
            {
                task.InitialLoad = false;
                // The handler is attached only after InitialLoad is false, so changes made while
                // building the list are not written back.
                this.taskChangeSubscriptions.Add(task.WeakSubscribe(this.InspectionTaskChanged));
            }
        }

        async private void InspectionTaskChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only rating and correction changes are saved from here; other task properties are
            // ignored.
            if (args.PropertyName == "Rating" || args.PropertyName == "RequiresCorrection")
            {
                await this.UpdateLocalTaskRating(sender as InspectionTaskViewModel);
            }
        }

        private async Task UpdateLocalTaskRating(InspectionTaskViewModel task)
        {
            var rating = new InspectionTaskResultEntryArgs
            {
                InspectionId = inspectionId,
                InspectionTaskId = task.InspectionTaskId,
                ScaleId = task.ScaleDefinition == null ? null : (int?)task.ScaleDefinition.ScaleId,
                RequiresCorrection = task.RequiresCorrection,
                Notes = (task.Notes == null) ? string.Empty : task.Notes,
                HasWorkOrderId = task.IsWorkOrderCreated
            };

            await inspectionTaskRepository.UpdateTaskFromList(rating);
        }
        #endregion
    }
}
