/*
 * Declares helpers that split a numbered list item and format a time with hour and minute labels.
 */
namespace Mellatra.Core.Infrastructure
{
    public interface IDataFormattingAspectService
    {
        void ParseNumericListItem(string subject, out string number, out string text);

        string HourMinuteTransformation(int time, string hourLabel = "hr", string minuteLabel = "min");
    }
}
