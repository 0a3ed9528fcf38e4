/*
 * Splits a numbered item into its number and text, and turns a count of minutes into hour and
 * minute text.
 */
using System.Text.RegularExpressions;

namespace Mellatra.Core.Infrastructure.Impl
{
    public class DataFormattingAspectServiceImpl : IDataFormattingAspectService
    {
        // "3. Lobby", "3.2 Lobby" or "3 Lobby": the leading number, then the text.
        private static readonly Regex NumericListItem = new Regex(@"^\s*(\d+(?:\.\d+)*)\.?\s*(.*)$", RegexOptions.Singleline);

        public void ParseNumericListItem(string subject, out string number, out string text)
        {
            // A null subject is matched as empty, which fails the pattern and ends in the else
            // branch.
            var match = NumericListItem.Match(subject ?? string.Empty);
            if (match.Success)
            {
                number = match.Groups[1].Value;
                // For "3.2 Lobby" this gives "3.2" and "Lobby"; for "3. Lobby" the dot after 3 is
                // dropped, giving "3" and "Lobby".
                text = match.Groups[2].Value.Trim();
            }
            else
            {
                number = string.Empty;
                // With no leading number, for example "Lobby", the number is empty and the whole
                // trimmed subject is the text.
                text = subject == null ? string.Empty : subject.Trim();
            }
        }

        public string HourMinuteTransformation(int time, string hourLabel = "hr", string minuteLabel = "min")
        {
            // For 135 this gives 2 and 15, so "2 hr 15 min"; 45 gives "45 min", 120 gives "2 hr",
            // and 0 gives "0 min".
            int hours = time / 60;
            int minutes = time % 60;
            if (hours == 0)
                return string.Format("{0} {1}", minutes, minuteLabel);
            if (minutes == 0)
                return string.Format("{0} {1}", hours, hourLabel);
            return string.Format("{0} {1} {2} {3}", hours, hourLabel, minutes, minuteLabel);
        }
    }
}
