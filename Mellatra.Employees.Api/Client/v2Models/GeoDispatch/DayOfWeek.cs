/*
 * Sunday through Saturday keep the framework values 0 to 6. None is cast from -1, which lies
 * outside the defined enum members, so Enum.IsDefined returns false for it and its ToString gives
 * "-1".
 */
namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
    // Work days of the geo-dispatch availability: System.DayOfWeek values, plus None for no day selected.
    public static class DayOfWeek
    {
        public const System.DayOfWeek None = (System.DayOfWeek)(-1);
        public const System.DayOfWeek Sunday = System.DayOfWeek.Sunday;
        public const System.DayOfWeek Monday = System.DayOfWeek.Monday;
        public const System.DayOfWeek Tuesday = System.DayOfWeek.Tuesday;
        public const System.DayOfWeek Wednesday = System.DayOfWeek.Wednesday;
        public const System.DayOfWeek Thursday = System.DayOfWeek.Thursday;
        public const System.DayOfWeek Friday = System.DayOfWeek.Friday;
        public const System.DayOfWeek Saturday = System.DayOfWeek.Saturday;
    }
}
