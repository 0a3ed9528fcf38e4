/*
 * Time units ordered by size, Second as 0 through Year as 6.
 */
namespace Mellatra.Model
{
    public enum TimeUnit
    {
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year
    }
}
