namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    /// <summary>
    /// Represents view model for mobiles in order to retrivew task attachments metdata and content
    /// </summary>
    public class TaskAttachmentVM : TaskAttachmentMetadataVM
    {

        public virtual long FileSize { get; set; }

        /// <summary>
        /// Content holds the whole file in memory. FileSize is a separate value, not taken from
        /// Content.Length.
        /// </summary>
        public virtual byte[] Content { get; set; }
    }
#pragma warning restore CS1591
}
