/*
 * Menu sections of the detail screens; PMAttachments selects Attachments.
 */
namespace Mellatra.Android
{
    public enum MenuType
    {
        Detail,
        History,
        Attachments,
        Items,
        Gauges,
        Tasks,
        Complete,
        TaskLines
    }
}
