namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    /// <summary>
    ///     Notified when an inspection attachment is deleted.
    /// </summary>
    public interface IAttachmentDeleteListener
    {
        /// <summary>
        /// Returns void, so the notifier cannot await completion or observe exceptions.
        /// </summary>
        void OnAttachmentDeletedAsync();
    }
}
