using Mellatra.Model.Inspections;

using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Assiggned inspection list data
    /// </summary>
    public class AssignedInspectionsListVM
    {
        public virtual int InspectionId { get; set; }

        /// <summary>
        /// Both ids are carried, so a row points to its inspection and to the schedule it came
        /// from.
        /// </summary>
        public virtual int ScheduleId { get; set; }

        /// <summary>
        /// When the inspeciton should start
        /// </summary>
        public virtual DateTimeOffset IssueDate { get; set; }

        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        /// <summary>
        /// Fk to employee assigned to this inspection
        /// </summary>
        public virtual int? EmployeeAssignedId { get; set; }

        /// <summary>
        /// Employee assigned to inspection
        /// </summary>
        public virtual string EmployeeAssignedName { get; set; }

        /// <summary>
        /// LastEvent is an InspectionStatus, the same type as InspectionSM.Status, not the
        /// HistoryEvent used by histories.
        /// </summary>
        public virtual InspectionStatus LastEvent { get; set; }

        /// <summary>
        /// Could be null because inspections are unnaproved
        /// </summary>
        public virtual double? Result { get; set; }
    }

#pragma warning restore CS1591
}
