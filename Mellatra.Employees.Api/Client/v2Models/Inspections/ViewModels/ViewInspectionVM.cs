using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// View template data aggregate
    /// </summary>
    public class ViewInspectionVM
    {
        /// <summary>
        /// Unlike InspectionSM, this model carries names beside the ids, so the view can be shown
        /// without further lookups.
        /// </summary>
        public virtual int InspectionId { get; set; }

        /// <summary>
        /// Fk to template being inspected
        /// </summary>
        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual int EstimatedCompletionTimeInMinutes { get; set; }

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
        /// Free text location detail, for example: where service is going to be provide (could be null)
        /// </summary>
        public virtual string LocationDetails { get; set; }

        /// <summary>
        /// Fk to employee assigned to inspection
        /// </summary>
        public virtual int EmployeeAssignedId { get; set; }

        /// <summary>
        /// Employee assigned to inspection
        /// </summary>
        public virtual string EmployeeAssignedName { get; set; }

        /// <summary>
        /// When should the inspeciton be completed
        /// </summary>
        public virtual DateTimeOffset ExpectedCompletionDate { get; set; }

        /// <summary>
        /// IssueDate and ExpectedCompletionDate are both DateTimeOffset, so comparing them accounts
        /// for differing offsets.
        /// </summary>
        public virtual DateTimeOffset IssueDate { get; set; }


        /// <summary>
        /// General observation
        /// </summary>
        public virtual string GeneralInspectionNote { get; set; }

        /// <summary>
        /// None of these collections has an initializer, so each may be null when the payload omits
        /// it.
        /// </summary>
        public virtual ICollection<ScheduleAreaVM> ScheduleAreas { get; set; }

        public virtual ICollection<ScaleDefinitionVM> ScaleDefinitions { get; set; }

        /// <summary>
        /// Sections hold their tasks, so the whole template tree arrives in this one object.
        /// </summary>
        public virtual ICollection<TemplateSectionVM> TemplateSections { get; set; }



        /// <summary>
        /// Fk to schedule associated to this inspection
        /// </summary>
        public virtual int ScheduleId { get; set; }

        /// <summary>
        /// Completion date
        /// </summary>
        public virtual DateTimeOffset? DateCompleted { get; set; }

    }

#pragma warning restore CS1591
}
