/*
 * Row for a list of inspection schedules, with template, issue and due times, frequency, backlog
 * count, property, building and assigned employee.
 */
using Model = Mellatra.Model.Inspections;

using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    public class ScheduledInspectionsListVM
    {
        public virtual int ScheduleId { get; set; }

        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        /// <summary>
        /// When the inspeciton should start
        /// </summary>
        public virtual DateTimeOffset IssueDate { get; set; }

        /// <summary>
        /// When the inspection should be completed
        /// </summary>
        public virtual DateTimeOffset ExpectedCompletionDate { get; set; }

        /// <summary>
        /// Written with global:: so the name resolves from the root namespace;
        /// Model.ScheduleFrequencyType would name the same type.
        /// </summary>
        public virtual global::Mellatra.Model.Inspections.ScheduleFrequencyType Frequency { get; set; }

        public virtual int Backlog { get; set; }


        public virtual int PropertyId { get; set; }

        public virtual string PropertyName { get; set; }


        /// <summary>
        /// BuildingId and EmployeeAssignedId are not nullable and stay 0 when the JSON omits them,
        /// unlike the nullable ids in ViewScheduleVM.
        /// </summary>
        public virtual int BuildingId { get; set; }

        public virtual string BuildingName { get; set; }


        public virtual int EmployeeAssignedId { get; set; }

        public virtual string EmployeeAssignedName { get; set; }
    }
#pragma warning restore CS1591
}
