/*
 * Extensions that read HistoryDate as local time and write a DateTime back after marking it Local,
 * so the stored offset follows the device's time zone.
 */
using System;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.ViewModels.Contracts
{
    public static class InspectionHistoryInfo
    {
        public static DateTime GetHistoryDateLocalHelper(this IInspectionHistoryInfo @this)
        {
            return @this.HistoryDate.LocalDateTime;
        }

        public static void SetHistoryDateLocalHelper(this IInspectionHistoryInfo @this, DateTime value)
        {
            @this.HistoryDate = DateTime.SpecifyKind(value, System.DateTimeKind.Local);
        }
    }
}
