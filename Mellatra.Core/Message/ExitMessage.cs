using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message
{
    /// <summary>
    /// CompletedID defaults to zero when never assigned, so listeners cannot tell unset from id
    /// zero.
    /// </summary>
    public class ExitMessage : MvxMessage
    {
        public ExitMessage (object sender) : base(sender)
        {

        }

        /// <summary>
        /// Holds the id of the item that was completed.
        /// If ViewModels are persisted using a ViewModelRepository
        /// the listeners can use this to remove it from the persistence
        /// layer
        /// </summary>
        /// <value>The completed ID.</value>
        public int CompletedID { get; set; }
    }
}
