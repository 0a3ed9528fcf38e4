/*
 * Data for creating or updating one task that requires correction, combining its description and
 * notes, the requesting employee, the template and section titles, the chosen scale answer, its
 * area, attachment metadata and an optional work order id.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// For requires correction task creation / update
    /// </summary>
    public class RequiresCorrectionTaskVM
    {
        public virtual int InspectionTaskId { get; set; }

        public virtual string Description { get; set; }

        public virtual int EmployeeRequestedId { get; set; }

        public virtual string EmployeeRequestedName { get; set; }

        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual string LocationDetails { get; set; }

        public virtual string Notes { get; set; }

        public virtual int ScaleId { get; set; }

        /// <summary>
        /// ScaleId is required but ScaleValue is nullable, so a chosen scale entry can have no
        /// number; ScaleText holds its label.
        /// </summary>
        public virtual int? ScaleValue { get; set; }

        public virtual string ScaleText { get; set; }

        /// <summary>
        /// For header duplitating (just label purposes)
        /// </summary>
        public virtual int MaxScaleValue { get; set; }

        /// <summary>
        /// Is task was answered with non-positive value
        /// </summary>
        public virtual bool RequiresCorrection { get; set; }

        public virtual string TemplateSectionTitle { get; set; }

        /// <summary>
        /// Metadata only, as TaskAttachmentMetadataVM carries no file content.
        /// </summary>
        public virtual ICollection<TaskAttachmentMetadataVM> Attachments { get; set; }

        public virtual int AreaId { get; set; }

        public virtual string AreaName { get; set; }

        /// <summary>
        /// Null leaves the task without a linked work order id.
        /// </summary>
        public virtual int? WorkOrderId { get; set; }
    }

#pragma warning restore CS1591
}
