/*
 * Row for a list of inspection tasks that needed correction, flattening the ids and display names
 * of the task, template, property, building, work order, assigned employee and request type into
 * one object.
 */
using Mellatra.Model.Inspections;

using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Requires correction list tasks data
    /// </summary>
    public class CorrectedTasksListVM
    {
        public virtual bool HasAttachments { get; set; }

        public virtual int InspectionTaskId { get; set; }

        public virtual string InspectionTaskDescription { get; set; }

        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual int PropertyId { get; set; }

        public virtual string PropertyName { get; set; }

        /// <summary>
        /// BuildingId is nullable, unlike WorkOrderId and EmployeeAssignedId, so a row can carry no
        /// building.
        /// </summary>
        public virtual int? BuildingId { get; set; }

        public virtual string BuildingName { get; set; }

        public virtual DateTimeOffset DateCompleted { get; set; }

        public virtual int WorkOrderId { get; set; }

        public virtual int EmployeeAssignedId { get; set; }

        public virtual string EmployeeAssignedName { get; set; }

        public virtual int RequestTypeId { get; set; }

        public virtual string RequestTypeName { get; set; }
    }

#pragma warning restore CS1591
}
