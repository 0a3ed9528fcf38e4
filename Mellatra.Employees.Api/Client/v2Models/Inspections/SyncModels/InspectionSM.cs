using Mellatra.Model;
using Mellatra.Model.Inspections;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Mobile uses that model to upload results
    /// </summary>
    public class InspectionSM : ISyncModel
    {
        /// <summary>
        /// Fk to template being inspected
        /// </summary>
        public virtual Int32 TemplateId { get; set; }

        /// <summary>
        /// When should the inspeciton be completed
        /// </summary>
        public virtual DateTimeOffset ExpectedCompletionDate { get; set; }

        /// <summary>
        /// Date of creation
        /// </summary>
        public virtual DateTimeOffset DateCreated { get; set; }

        /// <summary>
        /// Current status, useful for new inspections
        /// </summary>
        public virtual InspectionStatus Status { get; set; }

        /// <summary>
        /// For histories
        /// </summary>
        public virtual Int32 EstimatedCompletionTimeInMinutes { get; set; }

        /// <summary>
        /// Free text location detail, for example: where service is going to be provide (could be null)
        /// </summary>
        public virtual String LocationDetails { get; set; }


        /// <summary>
        /// General inspection note
        /// </summary>
        public virtual String GeneralInspectionNote { get; set; }


        /// <summary>
        /// Fk to property where inspection is going to be conducted
        /// </summary>
        public virtual Int32 PropertyId { get; set; }

        /// <summary>
        /// Fk to inspection building
        /// </summary>
        public virtual Int32? BuildingId { get; set; }


        /// <summary>
        /// Inspection's building time zone id
        /// </summary>
        public virtual String IanaTimeZoneId { get; set; }


        /// <summary>
        /// Fk to employee assigned to inspection
        /// </summary>
        public virtual Int32? EmployeeAssignedId { get; set; }

        /// <summary>
        /// Date when inspection must be cancelled automatically.
        /// This field is calculated from the client date when inspection is viewed in detail mode.
        /// </summary>
        public virtual Nullable<DateTimeOffset> AutoCancelDate { get; set; }


        /// <summary>
        /// Histories use the view-model type, not a sync model. The collection has no initializer
        /// and may be null.
        /// </summary>
        public virtual ICollection<Client.v2Models.Inspections.ViewModels.InspectionHistoryVM> Histories { get; set; }

        /// <summary>
        /// Completion date
        /// </summary>
        public virtual DateTimeOffset? DateCompleted { get; set; }


        /// <summary>
        /// Last fk to employee that completed the task
        /// </summary>
        public virtual Int32? EmployeeCompletedId { get; set; }

        /// <summary>
        /// ID and DateUpdated carry no doc comments; the CS1591 suppression around this class keeps
        /// missing-comment warnings out of the build.
        /// </summary>
        public virtual Int32 ID { get; set; }

        /// <summary>
        /// DateUpdated is a DateTimeOffset here, while BaseAttachment.DateUpdated is a DateTime.
        /// Any code mapping between the two must supply or drop an offset.
        /// </summary>
        public virtual DateTimeOffset DateUpdated { get; set; }

    }

#pragma warning restore CS1591
}
