using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Completed inspection list data
    /// </summary>
    public class CompletedInspectionsListVM
    {
        public virtual int InspectionId { get; set; }

        /// <summary>
        /// Date completed for inspeciton
        /// </summary>
        public virtual DateTimeOffset DateCompleted { get; set; }

        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        /// <summary>
        /// Total submission score. Is null if no request for score was attached in inspection template setup.
        /// </summary>
        public virtual double? Result { get; set; }

        /// <summary>
        /// Total amount of tasks that require some kind of correction.
        /// Zeroes means no corrections needed. 
        /// </summary>
        public virtual int RequiresCorrectionCount { get; set; }

        public virtual int PropertyId { get; set; }

        public virtual string PropertyName { get; set; }

        /// <summary>
        /// BuildingId is non-nullable here, unlike InspectionSM and ViewInspectionVM, so this list
        /// cannot represent a missing building.
        /// </summary>
        public virtual int BuildingId { get; set; }

        public virtual string BuildingName { get; set; }

        /// <summary>
        /// EmployeeCompletedId is non-nullable too, while InspectionSM holds it as int?.
        /// </summary>
        public virtual int EmployeeCompletedId { get; set; }

        public virtual string EmployeeCompletedName { get; set; }
    }

#pragma warning restore CS1591
}
