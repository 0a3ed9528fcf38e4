/*
 * Names one file attached to an inspection task by task id, attachment id and file name, without
 * its size or content.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Task attachment metadata
    /// </summary>
    public class TaskAttachmentMetadataVM
    {
        public virtual int InspectionTaskId { get; set; }

        public virtual int AttachmentId { get; set; }

        public virtual string FileName { get; set; }
    }

#pragma warning restore CS1591
}
