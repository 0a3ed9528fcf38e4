/*
 * Lets the user give every task in one section of one area of an inspection the same scale rating
 * and correction flag in a single request. Init takes the inspection, section and area ids as
 * strings, plus the scale definitions as JSON. It builds an empty InspectionTaskViewModel that the
 * screen binds to as the input form. The ApplyAll command sends the chosen values through the task
 * repository. On success it closes the screen and publishes UpdateInspectionMessage; otherwise it
 * lists the returned errors.
 */
namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Cirrious.MvvmCross.ViewModels;
    using Newtonsoft.Json;
    using Serilog;
    using Mellatra.Core.Infrastructure;
    using Mellatra.Core.Message.Inspection;
    using Mellatra.Core.Repositories;
    using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
    using AS.Google.Analytics.Droid;

    public class InspectionApplyAllTasksViewModel : BaseInspectionViewModel
    {
        private readonly IInspectionTaskRepository _inspectionTaskRepository;

        /// <summary>
        /// Section and area ids parsed in Init and sent unchanged with the apply-all request.
        /// </summary>
        private int _sectionId;
        private int _areaId;
        private InspectionTaskViewModel _inspectionTask;
        private string _sectionTitle;
        private string _taskSequence;
        private string _taskTitle;

        public InspectionApplyAllTasksViewModel(
            IInspectionRepository inspectionRepository,
            IInspectionTaskRepository inspectionTaskRepository,
            ISystemServices systemServices)
            : base(inspectionRepository, systemServices)
        {
            _inspectionTaskRepository = inspectionTaskRepository;
        }

        /// <summary>
        /// Convert.ToInt32 turns a null id into 0 and throws on non-numeric text. A null
        /// scaleDefinitions string leaves the task with no scale choices.
        /// </summary>
        public void Init(string id, string sectionTitle, string sectionId, string areaId, string scaleDefinitions)
        {
            this.Init(id);

            this.SectionTitle = sectionTitle;
            _sectionId = Convert.ToInt32(sectionId);
            _areaId = Convert.ToInt32(areaId);
            this.InspectionTask = new InspectionTaskViewModel()
            {
                ScaleDefinitions = scaleDefinitions == null
                    ? null
                    : JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.ScaleDefinitionVM>>(scaleDefinitions)
            };
            this.InspectionTask.InitialLoad = false; // Cheap way to get RequiresCorrection to be editable
            ApplyAll = new MvxCommand(async () => await ApplyToAllTasks());
        }

        public override void IsResumed()
        {
            base.IsResumed();

            // Records a screen view each time the screen resumes, not just on first display.
            GoogleAnalyticsTracker tracker = GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10);
            tracker.TrackScreenView("PI Apply All", AppGlobal.IsOnline());
        }

        public InspectionTaskViewModel InspectionTask
        {
            get
            {
                return _inspectionTask;
            }

            set
            {
                if (_inspectionTask != value)
                {
                    _inspectionTask = value;
                    this.RaisePropertyChanged(() => this.InspectionTask);
                    this.RaisePropertyChanged("RequiresCorrectionEditable");
                }
            }
        }

        /// <summary>
        /// Fixed text for every section; the section's own title is exposed through SectionTitle
        /// and TaskTitle.
        /// </summary>
        public override string Title
        {
            get
            {
                return this["APPLY_ALL"];
            }
        }

        public string SectionTitle
        {
            get
            {
                return _sectionTitle;
            }

            private set
            {
                if (_sectionTitle != value)
                {
                    _sectionTitle = value;
                    // Splits the title into its number and text parts, filling both backing fields
                    // before any change notification is raised.
                    AppServices.DataFormattingProvider.ParseNumericListItem(value, out _taskSequence, out _taskTitle);
                    this.RaisePropertyChanged(() => this.SectionTitle);
                    this.RaisePropertyChanged("Sequence");
                    this.RaisePropertyChanged(() => this.Title);
                }
            }
        }

        public string TaskSequence
        {
            get
            {
                return _taskSequence;
            }
        }

        public string TaskTitle
        {
            get
            {
                return _taskTitle;
            }
        }

        public ICommand ApplyAll
        {
            get;
            private set;
        }

        /// <summary>
        /// Without a chosen scale the command does nothing: no request, no loading state and no
        /// message.
        /// </summary>
        private async Task ApplyToAllTasks()
        {
            if (this.InspectionTask.ScaleDefinition != null)
            {
                this.IsLoading = true;

                try
                {
                    var result = await _inspectionTaskRepository.ApplyAllTasks(new InspectionSectionResultEntryArgs
                    {
                        AreaId = _areaId,
                        InspectionId = this.inspectionId,
                        RequiresCorrection = this.InspectionTask.RequiresCorrection,
                        ScaleId = this.InspectionTask.ScaleDefinition.ScaleId,
                        TemplateSectionId = _sectionId
                    });

                    // The screen closes before UpdateInspectionMessage is published, and the
                    // analytics event is sent only after a valid result.
                    if (result.IsValid)
                    {
                        this.IsLoading = false;
                        this.Close(this);
                        AppServices.Messenger.Publish(new UpdateInspectionMessage(this));

                        string actionName = "PI Apply All";
                        GoogleAnalyticsTracker tracker = GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10);
                        tracker.TrackEvent("PI Event", actionName, AppGlobal.IsOnline());
                    }
                    else
                    {
                        this.IsLoading = false;
                        // Each error value goes on its own line of one alert, and the screen stays
                        // open so the user can retry.
                        string msg = string.Empty;

                        result.Errors.Each(x =>
                        {
                            msg += x.Value + Environment.NewLine;
                        });

                        AppServices.UserDialogService.Alert(msg, this["Save_Error"]);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the request itself, is logged with the inspection id,
                    // and only the exception message is shown.
                    this.IsLoading = false;
                    Log.Error(ex,
                        "ApplyToAllTasks Failed InspectionID={InspectionId}", inspectionId);

                    this.DisplayErrorDialog(ex.Message, string.Empty);
                }
            }
        }
    }
}
