/*
 * Shows the summary of one inspection work order and keeps it current. The constructor subscribes
 * to UpdateInspectionMessage, so edits published elsewhere re-fetch the inspection and run
 * FinishBindingInspection again. That override counts the floors whose tasks are all scored and
 * raises change notifications for every computed display property. It then marks an unread
 * inspection as read and clears the IsLoading flag that Start set. Init builds the command that
 * opens the section list, and IsDestroyed releases the message subscription.
 */
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.Repositories;
using Mellatra.Core.Views.Inspections;
using Mellatra.Model.Inspections;
using AS.Google.Analytics.Droid;
using Cirrious.CrossCore.UI;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.ViewModels;
using Serilog;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public class InspectionDetailViewModel : BaseInspectionViewModel
    {
        /// <summary>
        /// Used only by DetermineCompletedFloors, which loads the floor list and task list for the
        /// current inspection.
        /// </summary>
        private readonly IInspectionTaskRepository inspectionTaskRepository;

        public override string Title
        {
            get
            {
                // The localized text is upper-cased on every read, so this title is fixed and has
                // no setter.
                return this["InspectionDetails"].ToUpper();
            }
        }

        public InspectionDetailViewModel(IInspectionRepository inspectionRepository, IInspectionTaskRepository inspectionTaskRepository, ISystemServices systemServices): base(inspectionRepository, systemServices)
        {
            this.inspectionTaskRepository = inspectionTaskRepository;
            // The token is stored in the inherited field so that IsDestroyed can unsubscribe. The
            // handler calls UpdateInspection for every published UpdateInspectionMessage.
            this.updateInspectionToken = this._systemServices.Messenger.Subscribe<UpdateInspectionMessage>(
                    (x) => this.UpdateInspection(x));
        }

        public void Init()
        {
            // The lambda reads inspectionId and Inspection when the command runs, not when Init
            // runs, so the inspection must be loaded before the user taps the button.
            this.StartInspection = new MvxCommand(() =>
            {
                this.ShowViewModel<InspectionSectionListViewModel>(new Dictionary<string, string>()
                {
                    { "inspectionId", this.inspectionId.ToString() },
                    { "title", this.Inspection.TemplateName }
                });
            });
        }

        public override void Start()
        {
            // IsLoading is raised before base.Start so the view shows a loading state for the
            // whole load; FinishBindingInspection is what sets it back to false.
            this.IsLoading = true;
            base.Start();
        }

        public override void IsResumed()
        {
            base.IsResumed();
            // A screen view is recorded on every resume, together with the current online state.
            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("PI Detail", AppGlobal.IsOnline());
        }

        public override void IsDestroyed()
        {
            // The null check and the reset below make a second call do nothing instead of
            // unsubscribing twice.
            if (this.updateInspectionToken != null)
            {
                this._systemServices.Messenger.Unsubscribe<UpdateInspectionMessage>(this.updateInspectionToken);
                this.updateInspectionToken = null;
            }

            base.IsDestroyed();
        }

        protected override async Task FinishBindingInspection()
        {
            await base.FinishBindingInspection();
            // Floors are counted before the notifications so that FloorsCompleted and the
            // single-floor name are already updated when the view rereads them.
            await this.DetermineCompletedFloors();
            // These properties are computed getters with no backing fields, so the view only
            // rereads them when they are raised explicitly here.
            this.RaisePropertyChanged("TasksCompleted");
            this.RaisePropertyChanged("ExpectedCompletionDate");
            this.RaisePropertyChanged("InspectionStatus");
            this.RaisePropertyChanged("RequiresCorrectionColor");
            this.RaisePropertyChanged("TasksCompletedColor");
            this.RaisePropertyChanged("InspectionButtonCaption");
            this.RaisePropertyChanged("HasFloors");
            this.RaisePropertyChanged("FloorsCompleted");
            this.RaisePropertyChanged("AutoCancelDateText");

            // Only unread inspections trigger the repository write, so a rebind after an update
            // message does not call MarkAsRead again.
            if (this.Inspection.UnRead)
            {
                await this.inspectionRepository.MarkAsRead(this.Inspection.ID);
                Console.WriteLine("Mark Inspection Work Order {0} as Read", this.Inspection.ID);
            }

            this.IsLoading = false;
        }

        public string FloorsCompleted
        {
            get
            {
                // Example: FloorCount 0 gives empty text; FloorCount 1 gives the floor name set by
                // DetermineCompletedFloors; FloorCount 3 with 2 done fills the localized pattern
                // with 2 and 3.
                if (this.Inspection.FloorCount <= 0)
                    return string.Empty;
                return this.Inspection.FloorCount == 1 ? 
                    this.Inspection.Floor : string.Format(this["FloorsCompleted"], this.Inspection.FloorsCompleted, this.Inspection.FloorCount);
            }
        }

        public string TasksCompleted
        {
            get
            {
                // Example: 4 completed of 10 total gives "4/10".
                return string.Format("{0}/{1}", this.Inspection.CompletedTasks, this.Inspection.TotalTasks);
            }
        }

        public string InspectionStatus
        {
            get
            {
                string status = string.Empty;
                // Any status not listed below leaves the text empty.
                switch (this.Inspection.Status)
                {
                    case Mellatra.Model.Inspections.InspectionStatus.Open:
                        status = this["isOpen"];
                        break;
                    case Mellatra.Model.Inspections.InspectionStatus.Assigned:
                        status = this["isAssigned"];
                        break;
                    case Mellatra.Model.Inspections.InspectionStatus.InProgress:
                        status = this["isInProgress"];
                        break;
                    case Mellatra.Model.Inspections.InspectionStatus.Cancelled:
                        status = this["isCancelled"];
                        break;
                    case Mellatra.Model.Inspections.InspectionStatus.Completed:
                        status = this["isCompleted"];
                        break;
                }
                return status;
            }
        }

        public string InspectionButtonCaption
        {
            get
            {
                // The caption reads Start until at least one task is completed, then Continue.
                return (this.Inspection.CompletedTasks == 0 ? this["widInspectionStart"] : this["widInspectionContinue"]);
            }
        }

        public string AutoCancelDateText
        {
            get
            {
                // DateTimeOffset.MinValue is treated as no date and gives empty text; any other
                // value is formatted with a localized date pattern.
                return this.Inspection.AutoCancelDate == DateTimeOffset.MinValue
                    ? string.Empty : string.Format(AppGlobal.Resources.GetString("Work_Started_Date_Locale"), this.Inspection.AutoCancelDate);
            }
        }

        public MvxColor RequiresCorrectionColor
        {
            get
            {
                return this.ColorTheme["pi.req-correction"];
            }
        }

        public MvxColor TasksCompletedColor
        {
            get
            {
                return this.ColorTheme["pi.tasks-completed"];
            }
        }

        public MvxColor SubmitButtonColor
        {
            get
            {
                return this.ColorTheme["pi.start-insp"];
            }
        }

        public ICommand StartInspection
        {
            get;
            private set;
        }

        private async Task DetermineCompletedFloors()
        {
            // Both queries start before either is awaited, so they run at the same time; WhenAll
            // completes only when both have finished.
            var floorTask = this.inspectionTaskRepository.GetAllFloors(this.inspectionId);
            var tasksTask = this.inspectionTaskRepository.GetList(this.inspectionId, 0, 0);

            await Task.WhenAll(floorTask, tasksTask);

            var floors = floorTask.Result;
            var tasks = tasksTask.Result;

            // A single floor's name is copied into Inspection.Floor, which FloorsCompleted shows
            // when FloorCount is 1.
            if (floors != null && floors.Count() == 1)
                this.Inspection.Floor = floors.FirstOrDefault().Name;

            // A floor counts as complete when every task in its area has a ScaleId. A floor with
            // no tasks also counts, since 0 equals 0. Each count is added to the value already in
            // FloorsCompleted.
            floors.Each(x =>
            {
                int taskCount = tasks.Count(y => y.AreaId == x.ID);
                int completedTasks = tasks.Count(y => y.AreaId == x.ID && y.ScaleId.HasValue);
                this.Inspection.FloorsCompleted += taskCount == completedTasks ? 1 : 0;
            });
        }

        protected override async Task UpdateInspection(UpdateInspectionMessage msg)
        {
            // If FetchInspection returns null, the method returns without rebinding.
            var inspection = await this.FetchInspection();

            if (inspection == null)
                return;

            // Refresh count.
            await this.FinishBindingInspection();
        }
    }
}
