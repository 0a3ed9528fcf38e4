/*
 * Eight inspection menu entries: Home is 1 and each later entry counts up, so Cancel is 8.
 */
namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public enum PropertyInspectionMenu
    {
        Home = 1,
        Details,
        History,
        Tasks,
        Assign,
        TimeTaken,
        Complete,
        Cancel
    }
}
