/*
 * Lists the change history of one inspection. InspectionHistoryListViewModel loads the records
 * from the repository on Start, and again whenever an UpdateInspectionMessage is published. It
 * wraps each record in an InspectionHistoryViewModel. That wrapper exposes the record's fields in
 * a null-safe, trimmed and formatted form. Assigning its History property raises change
 * notifications for all the properties derived from it.
 */
using Mellatra.Core.Repositories;
using System.Linq;
using System.Threading.Tasks;
using AS.Google.Analytics.Droid;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Contracts;
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message.Inspection;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Model.Inspections;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public class InspectionHistoryListViewModel : BaseInspectionViewModel
    {
        /// <summary>
        /// Replaced as a whole by LoadHistories; it is never changed in place.
        /// </summary>
        private IEnumerable<InspectionHistoryViewModel> histories;

        public InspectionHistoryListViewModel(IInspectionRepository inspectionRepository, ISystemServices systemServices) : base(inspectionRepository, systemServices)
        {
            // Because of this subscription, an inspection edit published anywhere reloads the
            // history list.
            this.updateInspectionToken = this._systemServices.Messenger.Subscribe<UpdateInspectionMessage>(
                    async (x) => await this.LoadHistories());
        }

        public void Init(string inspectionId, string title)
        {
            // The inherited Init(string) handles the id. The title argument is not used here; the
            // page title always comes from the History resource.
            this.Init(inspectionId);
            this.Title = this["History"].ToUpper();
        }

        /// <summary>
        /// Because this is async void, the caller continues at the first await. Any exception from
        /// LoadHistories is caught and discarded here, and the finally block clears IsLoading
        /// whether or not the load succeeds.
        /// </summary>
        public override async void Start()
        {
            this.IsLoading = true;
            base.Start();
            try
            {
                await this.LoadHistories();
            }
            catch (Exception)
            {
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        public override void IsResumed()
        {
            base.IsResumed();
            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("PI History", AppGlobal.IsOnline());
        }

        public async Task LoadHistories()
        {
            // An inspectionId of zero or less skips the query and leaves Histories unchanged.
            if(this.inspectionId > 0)
            {
                var list = await this.inspectionRepository.GetHistories(this.inspectionId);
                // ToList materializes the wrappers once, so the view binds to a fixed list.
                // Assigning through the setter raises the change notification.
                this.Histories = list.Select(x => new InspectionHistoryViewModel(this._systemServices)
                {
                    History = x
                }).ToList();
            }
        }

        public IEnumerable<InspectionHistoryViewModel> Histories
        {
            get
            {
                return this.histories;
            }
            set
            {
                this.histories = value;
                this.RaisePropertyChanged("Histories");
            }
        }
    }

    /// <summary>
    /// Read-only binding wrapper around one InspectionHistoryVM record. Every getter tolerates a
    /// null record and returns 0, null, empty text or DateTimeOffset.MinValue in that case.
    /// </summary>
    public class InspectionHistoryViewModel : BaseViewModel, IInspectionHistoryInfo
    {
        private InspectionHistoryVM _history;
        /// <summary>
        /// Both resource strings are read once per instance, when the instance is constructed.
        /// </summary>
        private string timeTakenLabel = AppGlobal.Resources.GetString("Time_Taken_History");
        private string fmtHistoryTimestamp = AppGlobal.Resources.GetString("Due_Date_Locale");

        public InspectionHistoryViewModel(ISystemServices systemServices)
        {
            _systemServices = systemServices;
        }

        public InspectionHistoryVM History
        {
            get
            {
                return this._history;
            }
            set
            {
                // This compares references, so assigning the same record again raises no
                // notifications.
                if(this._history != value)
                {
                    this._history = value;
                    this.RaisePropertyChanged("History");

                    this.RaisePropertyChanged("Status");
                    this.RaisePropertyChanged("HistoryId");
                    this.RaisePropertyChanged("Notes");
                    this.RaisePropertyChanged("DurationInMinutes");
                    this.RaisePropertyChanged("Event");
                    this.RaisePropertyChanged("HistoryDate");
                    this.RaisePropertyChanged("HistoryDateText");
                    this.RaisePropertyChanged("HistoryEmployeeId");
                    this.RaisePropertyChanged("HistoryEmployeeName");
                    this.RaisePropertyChanged("EmployeeUpdatedId");
                    this.RaisePropertyChanged("EmployeeUpdatedName");
                    this.RaisePropertyChanged("InspectionId");
                    this.RaisePropertyChanged("TimeTakenVisible");
                    this.RaisePropertyChanged("TimeTakenLabel");
                    this.RaisePropertyChanged("TimeTakenText");
                }
            }
        }

        public string Status
        {
            get
            {
                // The localized status text is looked up with the current Event value.
                return this._systemServices.Resources.GetString(this.Event);
            }
        }

        public int HistoryId
        {
            get
            {
                return this.History == null ? 0 : this.History.HistoryId;
            }
        }

        public string Notes
        {
            get
            {
                // A null record and null notes both give empty text; otherwise surrounding
                // whitespace is trimmed.
                return this.History == null ? string.Empty : this.History.Notes == null ? string.Empty : this.History.Notes.Trim();
            }
        }

        public int? DurationInMinutes
        {
            get
            {
                return this.History == null ? (int?)null : this.History.DurationInMinutes;
            }
        }

        public HistoryEvent? Event
        {
            get
            {
                return this.History == null ? (HistoryEvent?)null : this.History.Event;
            }
        }

        public int? HistoryEmployeeId
        {
            get
            {
                return this.History == null ? (int?)null : this.History.HistoryEmployeeId;
            }
        }

        public string HistoryEmployeeName
        {
            get
            {
                return this.History == null ? string.Empty : this.History.HistoryEmployeeName == null ? string.Empty : this.History.HistoryEmployeeName.Trim();
            }
        }

        public int? EmployeeUpdatedId
        {
            get
            {
                return this.History == null ? (int?)null : this.History.EmployeeUpdatedId;
            }
        }

        public string EmployeeUpdatedName
        {
            get
            {
                return this.History == null ? string.Empty : this.History.EmployeeUpdatedName == null ? string.Empty : this.History.EmployeeUpdatedName.Trim();
            }
        }

        public int InspectionId
        {
            get
            {
                return this.History == null ? 0 : this.History.InspectionId;
            }
        }

        public DateTime? WorkStartedDateTime
        {
            get
            {
                return this.History == null ? (DateTime?)null : this.History.WorkStartedDateTime;
            }
        }

        public DateTimeOffset HistoryDate
        {
            get
            {
                return this.History == null ? DateTimeOffset.MinValue : this.History.HistoryDate;
            }
            // Writes straight through to the record, does nothing when there is no record, and
            // raises no notification.
            set
            {
                if (this.History != null)
                    this.History.HistoryDate = value;
            }
        }

        public string HistoryDateText
        {
            get
            {
                // MinValue means no date, which is also what HistoryDate returns when there is no
                // record, so both cases give empty text.
                return this.HistoryDate == DateTimeOffset.MinValue ?
                    string.Empty : string.Format(this.fmtHistoryTimestamp, this.HistoryDate);
            }
        }
        public bool TimeTakenVisible
        {
            get
            {
                // True only when a record exists and it carries a duration.
                return this.History != null && this.History.DurationInMinutes.HasValue;
            }
        }

        public string TimeTakenLabel
        {
            get
            {
                return this.timeTakenLabel;
            }
        }

        public string TimeTakenText
        {
            get
            {
                // Convert.ToInt32 turns a missing duration into 0, so a record without a duration
                // is formatted as zero time; TimeTakenVisible hides that case.
                return this.History == null ? string.Empty : this._systemServices.DataFormattingProvider.HourMinuteTransformation(Convert.ToInt32(this.History.DurationInMinutes), "hr", "min");
            }
        }

    }
}
