namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
    using System.Collections.Generic;

    /// <summary>
    /// For read Inspection task information
    /// </summary>
    public class InspectionTaskVM
    {
        /// <summary>
        /// Inspection task Id
        /// </summary>
        public virtual int InspectionTaskId { get; set; }

        /// <summary>
        /// Fk to template task
        /// </summary>
        public virtual int TemplateTaskId { get; set; }

        /// <summary>
        /// Fk to template section task
        /// </summary>
        public virtual int TemplateSectionId { get; set; }

        /// <summary>
        /// Fk of area where this task must be accomplished
        /// </summary>
        public virtual int ScheduleAreaId { get; set; }

        /// <summary>
        /// Task description
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Operator notes
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// Order of tasks
        /// </summary>
        public virtual int TaskSequence { get; set; }

        /// <summary>
        /// Score scale Id
        /// </summary>
        public virtual int? ScaleId { get; set; }

        /// <summary>
        /// Score scale text corresponding to ScaleId
        /// </summary>
        public virtual string ScaleText { get; set; }

        /// <summary>
        /// Score value for scale text
        /// </summary>
        public virtual int? ScaleValue { get; set; }

        /// <summary>
        /// Task scale flag of failure. 
        /// This means a scale with some non positive value define that is and issue.
        /// For example: Not Acceptable.
        /// </summary>
        public virtual bool RequiresCorrection { get; set; }

        /// <summary>
        /// Task work order reference. If task requires correction.
        /// </summary>
        public virtual int? WorkOrderId { get; set; }

        /// <summary>
        /// Attachments metadata
        /// </summary>
        public virtual ICollection<TaskAttachmentMetadataVM> Attachments { get; set; }
    }
}
