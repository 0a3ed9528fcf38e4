/*
 * Declares two constants, Hour and Minute, in the Mellatra.Android namespace.
 */
namespace Mellatra.Android
{
    public enum TimePickerAdapterType
    {
        Hour,
        Minute
    }
}
