/*
 * Holds one maintenance impairment task and turns its status into a single display line. Started
 * and completed tasks show the completion date in a "complete by" or "completed on" template. Any
 * other status shows the timer value with a singular or plural localized unit. All templates come
 * from the app's resource table. The date format is static, so it is read once for the type, while
 * each instance builds its own templates.
 */
using Mellatra.Employees.Api.Models;
using System;

namespace Mellatra.Core.ViewModels
{
    public class PmImpairmentTaskView
    {
        /// <summary>
        /// This text is appended after a space to the started and completed templates and then
        /// passed to string.Format, so CompletionDate shows only if it holds a {0} placeholder.
        /// </summary>
        private static string DATE_FORMAT = AppGlobal.Resources.GetString("Due_Date_Locale");

        private string NOT_STARTED_FORMAT = AppGlobal.Resources.GetString("Impairment_Start_Completion");

        private string STARTED_FORMAT =
            AppGlobal.Resources.GetString("PmImpairment_Complete_by") + " " + DATE_FORMAT;

        private string COMPLETED_FORMAT =
            AppGlobal.Resources.GetString("PmImpairment_Completed_on") + " " + DATE_FORMAT;

        public PmImpairmentTaskView()
        {

        }

        public int ID { get; set; }
        public int WorkOrderID { get; set; }
        public string Desc { get; set; }
        public string Reason { get; set; }
        public DateTime CompletionDate { get; set; }
        public int TimerValue { get; set; }
        public PmEscalationUnit TimerUnit { get; set; }
        public ImpairmentStatus Status { get; set; }

        public string CompletionDateString
        {
            get
            {
                switch(Status)
                {
                    case ImpairmentStatus.Started:
                        return string.Format(STARTED_FORMAT, CompletionDate);
                    case ImpairmentStatus.Completed:
                        return string.Format(COMPLETED_FORMAT, CompletionDate);
                    case ImpairmentStatus.None:
                    default:
                        // A TimerValue of 1 or less, zero and negatives included, keeps the
                        // singular unit; 3 with Days switches to "days". NOT_STARTED_FORMAT
                        // receives the value as {0} and the unit as {1}.
                        var tu = TimerUnit == PmEscalationUnit.Days ?
                            AppGlobal.Resources.GetString("day") : AppGlobal.Resources.GetString("Hour").ToLower();
                        if (TimerValue > 1) tu = TimerUnit == PmEscalationUnit.Days ?
                            AppGlobal.Resources.GetString("days") : AppGlobal.Resources.GetString("hours");
                        return string.Format(NOT_STARTED_FORMAT, TimerValue, tu);
                }
            }
        }
    }
}
