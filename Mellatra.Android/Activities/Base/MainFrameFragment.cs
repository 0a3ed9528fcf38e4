namespace Mellatra.Android.Activities.Base
{
    /// <summary>
    /// The fragment that MainFrame shows first.
    /// </summary>
    public enum MainFrameFragment
    {
        /// <summary>
        /// The first member has value 0, so a default MainFrameFragment shows the communication
        /// list.
        /// </summary>
        CommunicationList,
        CommunicationCriteria
    }
}
