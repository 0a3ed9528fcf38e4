/*
 * View model for one inspection's summary: identifiers, names, status, task counters and three
 * dates. Each date is held as a DateTimeOffset and is also exposed as a DateTime that can be
 * bound. The DateTime setters store the incoming clock time unchanged, whatever its Kind, and the
 * getters return that same clock time. Floor falls back to a localized multiple-floors caption,
 * and ShowFloor and ShowAutoCancelDate derive visibility from the stored values.
 */
using System;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Contracts;
using Mellatra.Model.Inspections;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.Views.Inspections
{
    public class Inspection : BaseViewModel, IInspectionGeneralInfo
    {
        /// <summary>
        /// Raw floor text; reads go through Floor, which may replace an empty value.
        /// </summary>
        private string floor;

        public int ID { get; set; }
        public int TemplateID { get; set; }
        public string TemplateName { get; set; }
        public string PropertyName { get; set; }
        public int PropertyID { get; set; }
        public string BuildingName { get; set; }
        public bool UnRead { get; set; }
        /// <summary>
        /// Formatting is delegated to the shared helper, which is given this instance.
        /// </summary>
        public string ExpectedCompletionDateFormatted => InspectionGeneralInfo.ExpectedCompletionDateFormattedHelper(this);
        public string ExpectedCompletionDateCaption => this["caption_expected_completion_date"];
        public int BuildingID { get; set; }
        public DateTimeOffset ExpectedCompletionDate { get; set; }
        public InspectionStatus Status { get; set; }
        public int EmployeeAssignedID { get; set; }
        public string EmployeeAssignedName { get; set; }
        public string LocationDetail { get; set; }
        public string GeneralInspectionNote { get; set; }
        public string IanaTimeZoneId { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        /// <summary>
        /// The date and time this inspection will be auto-canceled
        /// </summary>
        public DateTimeOffset AutoCancelDate { get; set; }


        /// <summary>
        /// Since the Kind is Unspecified, converting to DateTimeOffset keeps the clock reading and
        /// attaches the local offset, so a UTC-kind 10:00 is stored and read back as 10:00 instead
        /// of being treated as UTC.
        /// </summary>
        public DateTime ExpectedCompletionDateTime
        {
            get { return ExpectedCompletionDate.DateTime; }
            set
            {
                // force DateTimeKind on incoming value to Unspecified
                var value2 = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
                ExpectedCompletionDate = value2;
            }
        }

        /// <summary>
        /// Same conversion as ExpectedCompletionDateTime, applied to DateCreated.
        /// </summary>
        public DateTime DateCreatedDateTime
        {
            get { return DateCreated.DateTime; }
            set
            {
                // force DateTimeKind on incoming value to Unspecified
                var value2 = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
                DateCreated = value2;
            }
        }

        /// <summary>
        /// Same conversion as ExpectedCompletionDateTime, applied to AutoCancelDate.
        /// </summary>
        public DateTime AutoCancelDateTime
        {
            get { return AutoCancelDate.DateTime; }
            set
            {
                // force DateTimeKind on incoming value to Unspecified
                var value2 = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
                AutoCancelDate = value2;
            }
        }

        public int FloorCount { get; set; }
        public int FloorsCompleted { get; set; }
        public int CompletedTasks { get; set; }
        public int TotalTasks { get; set; }
        public int RequiresCorrectionTasks { get; set; }
        public int HistoryCount { get; set; }
        public int WorkedOnTasks { get; set; }

        public string Floor
        {
            get
            {
                if (string.IsNullOrEmpty(floor))
                {
                    // With no floor text, three floors show the localized multiple-floors caption,
                    // while one floor or none shows nothing.
                    return FloorCount > 1 ? this["Multiple_Floors"] : string.Empty;
                }
                return floor;
            }
            // Raises a change only when the stored text actually differs.
            set { this.RaiseAndSetIfChanged(ref floor, value, () => Floor); }
        }

        public bool ShowFloor
        {
            // A floor is shown only when FloorCount is positive, so text with a FloorCount of 0
            // stays hidden.
            get { return !string.IsNullOrEmpty(Floor) && FloorCount > 0; }
        }

        public bool ShowAutoCancelDate
        {
            // An unset date equals default(DateTimeOffset), which is MinValue, so it hides the
            // date; so does any worked-on task.
            get { return AutoCancelDate > DateTimeOffset.MinValue && WorkedOnTasks == 0; }
        }
    }
}
