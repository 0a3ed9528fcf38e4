/*
 * Drives the screen for recording one action on an inspection: assigning, cancelling, completing
 * or logging time taken, chosen by the numeric action passed to Init. Start seeds the work-started
 * date, time and employee from the clock and the signed-in user. For completion it closes the
 * screen unless the device is online and no task is incomplete. FinishBindingInspection loads
 * tasks and scale definitions to work out the score and the correction count. The Submit command
 * runs SaveAction, which builds an InspectionHistoryArgs through AssembleHistory, saves it, then
 * closes this screen and opens the next one.
 */
namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Cirrious.CrossCore.UI;
    using Cirrious.MvvmCross.ViewModels;
    using NodaTime;
    using Newtonsoft.Json;
    using Serilog;
    using Mellatra.Core.Infrastructure;
    using Mellatra.Core.Message;
    using Mellatra.Core.Message.Inspection;
    using Mellatra.Core.Repositories;
    using Acr.DeviceInfo;
    using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
    using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
    using AS.Google.Analytics.Droid;
    using Mellatra.Model.Inspections;
    using Mellatra.Core.Models;

    public class InspectionActionViewModel : BaseInspectionViewModel
    {
        private readonly IInspectionTaskRepository inspectionTaskRepository;
        private readonly IInspectionTemplateRepository inspectionTemplateRepository;
        /// <summary>
        /// Chosen in Init; it decides the title, which inputs are visible, the history event saved
        /// and which view follows a successful save.
        /// </summary>
        private PropertyInspectionMenu action;
        /// <summary>
        /// Highest value among the template's scale definitions, or 0 when none has a value; every
        /// rated task is scored out of this.
        /// </summary>
        private int maxScaleValue;
        /// <summary>
        /// Sum of Weight times maxScaleValue over rated tasks; the denominator of InspectionScore.
        /// </summary>
        private int totalTasksMaxScore;
        /// <summary>
        /// Sum of Rating times Weight over the same rated tasks; the numerator of InspectionScore.
        /// </summary>
        private int totalTaskScore;
        /// <summary>
        /// Minutes already logged against the inspection, loaded by UpdateTimeTaken; while it is 0
        /// or less the work-started picker is offered.
        /// </summary>
        private int totalTimeSpent;

        private int _totalRequiresCorrection;
        private string notes;
        private int selectedEmployeeId;
        private string selectedEmployeeName;
        private int timeTakenInMin;
        private string timeTakenString;
        /// <summary>
        /// The start moment is held three ways: workStartedDate carries the day and, after
        /// SetTimeSelection, the chosen hour and minute; workStartedTime is the time of day alone;
        /// workStartedDateTime is the combined value a picker may set.
        /// </summary>
        private DateTime workStartedDate;
        private TimeSpan workStartedTime;
        private DateTime workStartedDateTime;

        public InspectionActionViewModel(
            IInspectionRepository inspectionRepository,
            IInspectionTaskRepository inspectionTaskRepository,
            IInspectionTemplateRepository inspectionTemplateRepository,
            ISystemServices systemServices)
            : base(inspectionRepository, systemServices)
        {
            this.inspectionTaskRepository = inspectionTaskRepository;
            this.inspectionTemplateRepository = inspectionTemplateRepository;
        }

        /// <summary>
        /// Convert.ToInt32 throws on non-numeric text. A null action leaves the enum at its default
        /// and the title unchanged. Submit and Cancel are created only here, so they stay null
        /// until Init runs.
        /// </summary>
        public void Init(string inspectionId, string action)
        {
            this.Init(inspectionId);

            if (action != null)
            {
                this.action = (PropertyInspectionMenu)Convert.ToInt32(action);
                this.Title = AppServices.Resources.GetString(this.action).ToUpper();
            }

            this.Submit = new MvxCommand(async () => await this.SaveAction());
            this.Cancel = new MvxCommand(() => this.Close(this));
        }

        public override async void Start()
        {
            base.Start();
            // The right-hand assignment runs first: WorkStartedDateTime's setter splits Now into
            // day and time, and then WorkStartedDate receives the full Now value, seconds
            // included.
            this.WorkStartedDate = this.WorkStartedDateTime = DateTime.Now;
            var date = WorkStartedDate;
            // Passing hour and minute with zero seconds makes the WorkStartedTime setter fold the
            // time back into WorkStartedDate. For example, a clock reading of 14:37:22 leaves
            // WorkStartedDate at 14:37:00 on the same day.
            this.WorkStartedTime = new TimeSpan(date.Hour, date.Minute, 0);
            this.SelectedEmployeeId = AppServices.User.EmployeeID;
            this.SelectedEmployeeName = AppServices.User.RealName;

            try
            {
                // Completion is refused while offline or while any task is incomplete; either case
                // closes the screen and returns before the time taken is loaded.
                if (this.action == PropertyInspectionMenu.Complete)
                {
                    if (!AppServices.IsOnline)
                    {
                        await this.DisplayErrorDialogAsync(this["Online_to_complete_error_inspection"], string.Empty);
                        this.Close(this);
                        return;
                    }

                    var incompleteCount = await this.inspectionTaskRepository.GetIncompleteTasks(this.inspectionId);
                    if (incompleteCount > 0)
                    {
                        await AppServices.UserDialogService.AlertAsync(this["IncompleteTasksErrorMessage"], string.Empty, this["OK"]);
                        this.Close(this);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed check is logged and shown but does not close the screen, so execution
                // continues to UpdateTimeTaken.
                Log.Error(ex, "Error getting incomplete tasks");

                this.DisplayErrorDialog(ex.StackTrace, "Error");
            }

            this.UpdateTimeTaken();
        }

        /// <summary>
        /// ShowWorkStartedDatePicker depends on totalTimeSpent, so both it and the formatted total
        /// are re-raised after the load. On failure totalTimeSpent keeps its previous value.
        /// </summary>
        private void UpdateTimeTaken()
        {
            try
            {
                this.totalTimeSpent = inspectionRepository.TotalTimeSpent(inspectionId);
                this.RaisePropertyChanged("ShowWorkStartedDatePicker");
                this.RaisePropertyChanged("TotalTimeSpent");
            }
            catch (Exception ex)
            {
                Log.Error(ex,
                    "UpdateTimeTaken Failed InspectionID={InspectionId}", inspectionId);

                this.DisplayErrorDialog(ex.StackTrace, "Error");
            }
        }

        /// <summary>
        /// Completion shows its own wait text while loading; every other action uses the base
        /// message.
        /// </summary>
        public override string LoadingMessage
        {
            get
            {
                if (this.action == PropertyInspectionMenu.Complete)
                {
                    return this["Please_wait_complete_Inspection"];
                }

                return base.LoadingMessage;
            }
        }

        /// <summary>
        /// The scale query reads this.inspection.TemplateID, so it runs only after the base binding
        /// has been awaited. GeneralMessage is published between the two steps.
        /// </summary>
        protected override async Task FinishBindingInspection()
        {
            // Render the inspection
            await base.FinishBindingInspection();

            AppServices.Messenger.Publish(new GeneralMessage(this));

            try
            {
                // Render taskperformed results
                var tasksTask = inspectionTaskRepository.GetList(inspectionId, 0, 0);
                var scaleDefinitionsTask = this.inspectionTemplateRepository.GetScaleDefinitionList(this.inspection.TemplateID);

                await Task.WhenAll(tasksTask, scaleDefinitionsTask);

                // Initialize results
                IEnumerable<InspectionTaskViewModel> tasks = tasksTask.Result;
                IEnumerable<ScaleDefinitionVM> scaleDefinitions = scaleDefinitionsTask.Result;

                // Max over nullable ints returns null when no definition has a value, and ?? turns
                // that into 0; values 1, 3 and 5 give 5. A null list leaves maxScaleValue
                // unchanged.
                if (scaleDefinitions != null)
                {
                    this.maxScaleValue = scaleDefinitions
                        .Where(x => x.Value.HasValue)
                        .Max(x => x.Value) ?? 0;
                }

                // Tasks without a Rating count in neither total. With a maximum of 5 and rated
                // tasks of weight 2 and 3 rated 4 and 5, the maximum is (2+3)*5 = 25 and the score
                // is 8+15 = 23.
                this.totalTasksMaxScore = tasks
                    .Where(x => x.Rating != null)
                    .Sum(x => x.Weight * this.maxScaleValue);

                this.totalTaskScore = tasks
                    .Where(x => x.Rating != null)
                    .Sum(x => x.Rating.Value * x.Weight);

                this.RaisePropertyChanged("InspectionScoreString");
                this.RaisePropertyChanged("InspectionScore");

                // Counts every task that needs correction, rated or not.
                this.TotalRequiresCorrection = tasks.Count(x => x.RequiresCorrection);

                this.RaisePropertyChanged("ShowWorkStartedDatePicker");
                this.RaisePropertyChanged("ShowScoreAndRequiresCorrection");
                this.RaisePropertyChanged("TotalTimeSpent");
            }
            catch (Exception ex)
            {
                Log.Error(ex,
                    "FinishBindingInspection Failed InspectionID={InspectionId}", inspectionId);
                this.DisplayErrorDialog(ex.StackTrace, "Error");
            }
        }

        private async Task CheckIncompleteTasks()
        {
            var incompleteCount = await inspectionTaskRepository.GetIncompleteTasks(this.inspectionId);

            if (incompleteCount > 0)
            {
                this.IsLoading = false;
                await AppServices.UserDialogService.AlertAsync(this["IncompleteTasksErrorMessage"]);
                this.Close(this);
                return;
            }

            this.IsLoading = false;
        }

        /// <summary>
        /// Percentage of the weighted maximum that was earned, so 23 of 25 gives 92. When no rated
        /// task carries weight the result is 0, which avoids a division by zero.
        /// </summary>
        public double? InspectionScore
        {
            get
            {
                if (this.totalTasksMaxScore == 0)
                {
                    return 0;
                }

                return ((double)this.totalTaskScore / (double)this.totalTasksMaxScore) * 100;
            }
        }

        /// <summary>
        /// Notifies only on a real change.
        /// </summary>
        public int TotalRequiresCorrection
        {
            get
            {
                return this._totalRequiresCorrection;
            }

            set
            {
                if (this._totalRequiresCorrection != value)
                {
                    this._totalRequiresCorrection = value;
                    this.RaisePropertyChanged(() => this.TotalRequiresCorrection);
                }
            }
        }

        public string Notes
        {
            get
            {
                return this.notes;
            }
            set
            {
                this.notes = value;
                this.RaisePropertyChanged(() => this.Notes);
            }
        }

        public int SelectedEmployeeId
        {
            get
            {

                return this.selectedEmployeeId;
            }
            set
            {
                this.selectedEmployeeId = value;
                this.RaisePropertyChanged(() => this.SelectedEmployeeId);
            }
        }

        public string SelectedEmployeeName
        {
            get
            {

                return this.selectedEmployeeName;
            }
            set
            {
                this.selectedEmployeeName = value;
                this.RaisePropertyChanged(() => this.SelectedEmployeeName);
            }
        }

        public int TimeTakenInMin
        {
            get
            {
                return this.timeTakenInMin;
            }

            // Each write also rebuilds TimeTakenString, so the two stay in step.
            set
            {
                this.timeTakenInMin = value;
                this.RaisePropertyChanged(() => this.TimeTakenInMin);
                this.ConvertTimeTakenMinToString();
            }
        }

        public string TimeTakenString
        {
            get
            {
                return this.timeTakenString;
            }

            set
            {
                this.timeTakenString = value;
                this.RaisePropertyChanged(() => this.TimeTakenString);
            }
        }

        public DateTime WorkStartedDate
        {
            get
            {
                return this.workStartedDate;
            }
            // Raises WorkStartedDateString as well, because that text is formatted from this
            // value.
            set
            {
                this.workStartedDate = value;
                this.RaisePropertyChanged(() => this.WorkStartedDate);
                this.RaisePropertyChanged("WorkStartedDateString");
            }
        }

        public TimeSpan WorkStartedTime
        {
            get
            {
                return this.workStartedTime;
            }
            // Only a changed value is applied. SetTimeSelection then moves WorkStartedDate to the
            // same day at the new time before the time properties are raised.
            set
            {
                if (this.workStartedTime != value)
                {
                    this.workStartedTime = value;
                    this.SetTimeSelection();
                    this.RaisePropertyChanged(() => this.WorkStartedTime);
                    this.RaisePropertyChanged("WorkStartedTimeString");
                }
            }
        }

        public DateTime WorkStartedDateTime
        {
            get
            {
                return this.workStartedDateTime;
            }
            // WorkStartedDate is set to midnight of the day first. WorkStartedTime is set next,
            // and its setter merges the time back into WorkStartedDate when it differs from the
            // current time.
            set
            {
                if (this.workStartedDateTime != value)
                {
                    this.workStartedDateTime = value;
                    this.WorkStartedDate = this.workStartedDateTime.Date;
                    this.WorkStartedTime = this.workStartedDateTime.TimeOfDay;
                    this.RaisePropertyChanged("WorkStartedDateTime");
                }
            }
        }

        public string LabelRequiresCorrection
        {
            get
            {
                return this["label_requires_correction"].ToUpper();
            }
        }

        public string LabelInspectionResult
        {
            get
            {
                return this["label_inspection_result"].ToUpper();
            }
        }

        /// <summary>
        /// Visible in the same cases as the time-taken input: completion and time taken.
        /// </summary>
        public bool ShowTotalTimeSpent
        {
            get
            {
                return this.ShowTimeTaken;
            }
        }

        public string TotalTimeSpent
        {
            get
            {
                // Splits the logged minutes into hours and minutes for the resource format; 135
                // minutes gives 2 and 15.
                return string.Format(this["Total_time_spent_inspection"], Math.Floor((double)this.totalTimeSpent / 60), this.totalTimeSpent % 60);
            }
        }

        public string WorkStartedDateString
        {
            get
            {
                return string.Format(AppGlobal.Resources.GetString("Work_Started_Date_Locale"), this.WorkStartedDate);
            }
        }

        public string WorkStartedTimeString
        {
            get
            {
                // Reads the time from WorkStartedDate, which holds the chosen hour and minute once
                // SetTimeSelection has run, and formats it with the current culture's short time
                // pattern.
                return this.WorkStartedDate.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            }
        }

        public string InspectionScoreString
        {
            get
            {
                if (!this.InspectionScore.HasValue)
                {
                    return this["n/a"];
                }

                // Rounds to a whole number before formatting. Math.Round rounds halves to even, so
                // 92.4 and 92.5 both show as 92% while 93.5 shows as 94%.
                return string.Format("{0:F0}%", Math.Round(this.InspectionScore.Value));
            }
        }

        public bool IsCompletion
        {
            get
            {
                return this.action == PropertyInspectionMenu.Complete;
            }
        }

        /// <summary>
        /// True for Assign, for TimeTaken and for any other action except Cancel and Complete. The
        /// same flag is passed to SaveInspectionHistory.
        /// </summary>
        public bool ShowEmployeeSelection
        {
            get
            {
                return
                    this.action != PropertyInspectionMenu.Cancel &&
                    this.action != PropertyInspectionMenu.Complete;
            }
        }

        public bool ShowTimeTaken
        {
            get
            {
                return this.IsCompletion || this.action == PropertyInspectionMenu.TimeTaken;
            }
        }

        /// <summary>
        /// Offered only when completing or logging time and no time has been logged yet. The same
        /// flag decides whether AssembleHistory sends WorkStartedDate, and it is passed to
        /// SaveInspectionHistory.
        /// </summary>
        public bool ShowWorkStartedDatePicker
        {
            get
            {
                return (IsCompletion || this.action == PropertyInspectionMenu.TimeTaken) && totalTimeSpent <= 0;
            }
        }

        public bool ShowNotes
        {
            get
            {
                // Assign is the only action without a notes field.
                return this.action != PropertyInspectionMenu.Assign;
            }
        }

        public MvxColor RequiresCorrectionColor
        {
            get
            {
                return ColorTheme["pi.req-correction"];
            }
        }

        public MvxColor InspectionResultColor
        {
            get
            {
                return ColorTheme["pi.inspection-result"];
            }
        }

        public ICommand Submit { get; private set; }

        public ICommand Cancel { get; private set; }

        /// <summary>
        /// ShowView sets this just before Close, so it marks a close that leads on to another view.
        /// Cancel and the other Close calls do not set it.
        /// </summary>
        public bool CloseAndShowView
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets the flag, closes this screen, then shows T with the optional parameters; the flag
        /// must be set before Close so that it is visible while the screen closes.
        /// </summary>
        private void ShowView<T>(IDictionary<string, string> dict = null)
            where T : IMvxViewModel
        {
            this.CloseAndShowView = true;
            this.Close(this);
            this.ShowViewModel<T>(dict);
        }

        /// <summary>
        /// IsLoading is reset on each path out of the method: explicitly before early returns and
        /// dialogs, and in the finally block.
        /// </summary>
        private async Task SaveAction()
        {
            this.IsLoading = true;

            if (this.action == PropertyInspectionMenu.Complete)
            {
                try
                {
                    // Completion first pushes all local task results. Any failure, including a
                    // partial sync, aborts the save before any history is built.
                    var results = await this.inspectionTaskRepository.ForcePush();
                    if (!results.SyncSuccess)
                        throw new System.Exception(string.Format("Not all items were synced to server: {0} out of {1} were only sent.", results.SentItems, results.TotalItems));
                }
                catch (Exception ex)
                {
                    this.IsLoading = false;
                    Log.Error(ex,
                        "ForcePush Failed InspectionID={InspectionId}", inspectionId);

                    this.DisplayErrorDialog("There was an error when completing your inspection.  Please try it again later.", string.Empty);
                    return;
                }
            }

            var history = this.AssembleHistory();

            try
            {
                // The two visibility flags are sent with the history, so the repository sees which
                // inputs the user was shown.
                var result = await this.inspectionRepository.SaveInspectionHistory(history, this.ShowWorkStartedDatePicker, this.ShowEmployeeSelection);

                this.IsLoading = false;
                if (result.IsValid)
                {
                    this.TrackPIEvents();

                    // Time-taken saves (Comment events) and completions publish
                    // UpdateInspectionMessage so that listeners refresh; Assign and Cancel saves
                    // do not.
                    if (RequiresUpdate(history) || action == PropertyInspectionMenu.Complete)
                    {
                        AppServices.Messenger.Publish(new UpdateInspectionMessage(this));
                    }

                    // After a time-taken save the history list for this inspection opens, titled
                    // with the template name. Every other action goes to the issued list.
                    if (this.action == PropertyInspectionMenu.TimeTaken)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add("inspectionId", inspectionId.ToString());
                        dict.Add("title", inspection.TemplateName);
                        this.ShowView<InspectionHistoryListViewModel>(dict);
                        return;
                    }

                    this.ShowView<MyWorksIssuedListViewModel>();
                    return;
                }

                string msg = string.Empty;

                // An invalid result lists each error value on its own line in a single alert, and
                // the screen stays open.
                result.Errors.Each(err =>
                {
                    msg += err.Value + Environment.NewLine;
                });

                AppServices.UserDialogService.Alert(msg, this["Cannot_save_action"]);
            }
            catch (TimeoutException ex)
            {
                Log.Error(ex,
                    "SaveInspectionHistory Failed InspectionID={InspectionId} Event={Event}", inspectionId, history.Event);

                AppServices.UserDialogService.Alert(this["time_out_exception"]);
            }
            catch (TaskCanceledException ex)
            {
                Log.Error(ex,
                    "SaveInspectionHistory Failed InspectionID={InspectionId} Event={Event}", inspectionId, history.Event);

                AppServices.UserDialogService.Alert(this["task_canceled_exception"]);
            }
            catch (Exception ex)
            {
                Log.Error(ex,
                    "SaveInspectionHistory Failed InspectionID={InspectionId} Event={Event}", inspectionId, history.Event);

                this.DisplayErrorDialog(ex.StackTrace, "Error");
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Sends one analytics event named after the action; an action outside the four listed
        /// sends nothing.
        /// </summary>
        private void TrackPIEvents()
        {
            string actionName = null;

            switch (this.action)
            {
                case PropertyInspectionMenu.Assign:
                    actionName = "PI Assign";
                    break;
                case PropertyInspectionMenu.TimeTaken:
                    actionName = "PI Time Taken";
                    break;
                case PropertyInspectionMenu.Complete:
                    actionName = "PI Complete";
                    break;
                case PropertyInspectionMenu.Cancel:
                    actionName = "PI Cancel";
                    break;
                default:
                    break;
            }

            if (actionName != null)
            {
                GoogleAnalyticsTracker tracker = GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10);
                tracker.TrackEvent("PI Event", actionName, AppGlobal.IsOnline());
            }
        }

        private InspectionHistoryArgs AssembleHistory()
        {
            var history = new InspectionHistoryArgs();

            history.InspectionId = this.inspectionId;
            history.Notes = this.Notes ?? string.Empty;
            history.HistoryEmployeeId = this.SelectedEmployeeId;

            DateTimeZone tz = null;
            // Built from the UTC clock's fields down to the minute, so seconds and fractions are
            // dropped.
            var now = Instant.FromUtc(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour, DateTime.UtcNow.Minute);

            // A missing or empty zone id skips the lookup, and an unknown id makes GetZoneOrNull
            // return null. In both cases the dates fall back to UTC.
            if (!string.IsNullOrEmpty(this.Inspection.IanaTimeZoneId))
                tz = DateTimeZoneProviders.Tzdb.GetZoneOrNull(this.Inspection.IanaTimeZoneId);

            // The instant stays the same either way; only the offset differs. The offset is the
            // inspection's local offset when a zone was found, otherwise zero.
            history.HistoryDate = tz == null ? now.ToDateTimeOffset() : now.InZone(tz).ToDateTimeOffset();

            switch (this.action)
            {
                case PropertyInspectionMenu.Assign:
                    history.Event = HistoryEvent.Open;
                    // Assign replaces the current time with the inspection's expected completion
                    // date.
                    history.HistoryDate = this.Inspection.ExpectedCompletionDate;
                    break;
                case PropertyInspectionMenu.Cancel:
                    history.Event = HistoryEvent.Cancelled;
                    break;
                case PropertyInspectionMenu.Complete:
                    history.Event = HistoryEvent.Complete;
                    // Completion and time taken both record the minutes entered. They also record
                    // the start time when the picker was offered.
                    history.DurationInMinutes = this.TimeTakenInMin;

                    if (this.ShowWorkStartedDatePicker)
                    {
                        history.WorkStartedDate = this.GetWorkStartedDateTimeOffset(tz);
                    }
                    break;
                case PropertyInspectionMenu.TimeTaken:
                    history.Event = HistoryEvent.Comment;
                    history.DurationInMinutes = this.TimeTakenInMin;

                    if (this.ShowWorkStartedDatePicker)
                    {
                        history.WorkStartedDate = this.GetWorkStartedDateTimeOffset(tz);
                    }
                    break;
            }

            return history;
        }

        private void ConvertTimeTakenMinToString()
        {
            // Splits minutes for display; 95 gives "1" hr and "35" min, each followed by its
            // localized unit.
            double hr = Math.Floor((double)this.TimeTakenInMin / 60);
            int min = this.TimeTakenInMin % 60;

            this.TimeTakenString = hr + this["hr"] + " " +
                            min + this["min"];
        }

        /// <summary>
        /// Moves workStartedDate to midnight of its day and then adds workStartedTime, so 14:37:22
        /// with a chosen time of 09:05 becomes 09:05:00 on the same day.
        /// </summary>
        private void SetTimeSelection()
        {
            var timeT = this.workStartedDate.TimeOfDay;
            // Written to the field so that removing the time raises no notification; only the
            // second step, through the property, notifies.
            this.workStartedDate = this.workStartedDate.Subtract(timeT);
            this.WorkStartedDate = this.WorkStartedDate.Add(this.workStartedTime);
        }

        /// <summary>
        /// Uses minute precision, dropping seconds. With a zone, InZoneLeniently resolves a time
        /// that falls in a clock gap or overlap instead of throwing. With no zone, the time is
        /// taken as UTC.
        /// </summary>
        private DateTimeOffset GetWorkStartedDateTimeOffset(DateTimeZone timezone)
        {
            var workStartedLocalDateTime = new LocalDateTime(
                this.workStartedDate.Year,
                this.WorkStartedDate.Month,
                this.WorkStartedDate.Day,
                this.WorkStartedTime.Hours,
                this.WorkStartedTime.Minutes);

            return timezone == null ? workStartedLocalDateTime.InUtc().ToDateTimeOffset() : workStartedLocalDateTime.InZoneLeniently(timezone).ToDateTimeOffset();
        }

        private bool RequiresUpdate(InspectionHistoryArgs history)
        {
            // Only the Comment event, which the time-taken action produces, counts as needing an
            // update here.
            return history.Event == HistoryEvent.Comment;
        }
    }
}
