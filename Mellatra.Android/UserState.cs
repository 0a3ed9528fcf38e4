/*
 * Holds a static sort display option that resets to "Date" on first use and whenever Reset is
 * called.
 */
namespace Mellatra.Android
{
    public static class UserState
    {
        public static string SortDisplayOption { get; set; }

        static UserState()
        {
            Reset();
        }

        public static void Reset()
        {
            SortDisplayOption = "Date";
        }
    }
}
