/*
 * Extension that formats the expected completion date-time with the format string stored under the
 * resource key Local_Full_Date_Time_Format.
 */
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.ViewModels.Contracts
{
    public static class InspectionGeneralInfo
    {
        public static string ExpectedCompletionDateFormattedHelper(this IInspectionGeneralInfo @this)
        {
            string fullFormat = AppGlobal.Resources.GetString("Local_Full_Date_Time_Format");
            return @this.ExpectedCompletionDateTime.ToString(fullFormat);
        }
    }
}
