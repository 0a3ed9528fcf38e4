/*
 * Splits a minute total into hours and minutes and formats them with localized unit suffixes.
 */
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Localization;

namespace Mellatra.Core.ViewModels
{
    public class TimeTaken
    {

        /// <summary>
        /// Returns a TimeTaken from a total number of minutes
        /// </summary>
        public static TimeTaken FromTotalMinutes(int totalMins)
        {
            // Uses integer division and remainder: 135 gives Hours 2 and Minutes 15. A negative
            // total such as -75 gives -1 and -15, which ToString then skips.
            return new TimeTaken()
            {
                Hours = totalMins / 60,
                Minutes = totalMins % 60
            };
        }

        public TimeTaken()
        {
            Hours = 0;
            Minutes = 0;
        }

        public int Hours {get;set;}
        public int Minutes {get;set;}

        /// <summary>
        /// Each positive part adds a space, the number and its unit, so 2 h 15 min gives " 2" + hr
        /// + " 15" + min with a leading space. Zero or negative values give an empty string.
        /// </summary>
        public override string ToString()
        {
            var display = string.Empty;
            if (Hours > 0)
            {
                display = display + " "+ Hours + AppGlobal.Resources.GetString("hr");
            }
            if (Minutes > 0)
            {
                display = display + " " +  Minutes + AppGlobal.Resources.GetString("min");
            }
            return display;
        }
    }
}
