using Mellatra.Model.Inspections;
using Mellatra.Employees.Api.Models;

using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Data needed to update schedule screen
    /// </summary>
    public class ViewScheduleVM
    {
        /// <summary>
        /// Combines the schedule's own settings with the inspections already issued from it
        /// (AssignedInspections).
        /// </summary>
        public virtual int ScheduleId { get; set; }

        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual int EstimatedCompletionTimeInMinutes { get; set; }

        public virtual ICollection<ScaleDefinitionVM> ScaleDefinitions { get; set; }

        /// <summary>
        /// ScaleType is a raw int, as in ViewTemplateVM and InspectionTemplatesListVM.
        /// </summary>
        public virtual int ScaleType { get; set; }

        /// <summary>
        /// Nullable; a schedule may have no requires-correction value, and
        /// ScaleDefinitionVM.IsFailure also marks failures per scale entry.
        /// </summary>
        public virtual int? RequiresCorrectionScaleValue { get; set; }

        #region Property info

        /// <summary>
        /// Fk to property where inspection is going to be conducted
        /// </summary>
        public virtual int PropertyId { get; set; }

        public virtual string PropertyName { get; set; }

        #endregion

        #region Building info

        /// <summary>
        /// Fk to building (could be null if the property has only one building or inspection is defined for all buildings)
        /// </summary>
        public virtual int? BuildingId { get; set; }

        public virtual string BuildingName { get; set; }

        #endregion

        /// <summary>
        /// Floor name
        /// </summary>
        public virtual string FloorName { get; set; }

        /// <summary>
        /// Areas uses the Area model, while ViewInspectionVM uses ScheduleAreaVM for its areas.
        /// </summary>
        public virtual ICollection<Area> Areas { get; set; }

        /// <summary>
        /// Free text location detail, for example: where service is going to be provide (could be null)
        /// </summary>
        public virtual string LocationDetails { get; set; }

        /// <summary>
        /// Fk to employee assigned to inspection
        /// </summary>
        public virtual int? EmployeeAssignedId { get; set; }

        /// <summary>
        /// Employee assigned to inspection
        /// </summary>
        public virtual string EmployeeAssignedName { get; set; }

        /// <summary>
        /// Inspeciton execution interval
        /// </summary>
        public virtual ScheduleFrequencyType Frequency { get; set; }


        /// <summary>
        /// Define inspection issue date
        /// </summary>
        public virtual DateTimeOffset IssueDate { get; set; }


        /// <summary>
        /// Time in days after schedule is triggered to complete this inspection
        /// </summary>
        public virtual int DaysToComplete { get; set; }

        /// <summary>
        /// General observation
        /// </summary>
        public virtual string GeneralInspectionNote { get; set; }

        /// <summary>
        /// No initializer here either; TemplateSections and AssignedInspections may be null when
        /// the payload omits them.
        /// </summary>
        public virtual ICollection<TemplateSectionVM> TemplateSections { get; set; }



        #region Issued inspection

        /// <summary>
        /// Collection of inspections that user will be able to Update to see inspections that will conducted for this schedule
        /// </summary>
        public virtual ICollection<AssignedInspectionsListVM> AssignedInspections { get; set; }
        #endregion

    }

#pragma warning restore CS1591
}
