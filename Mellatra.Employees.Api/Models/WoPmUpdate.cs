/*
 * Changes for one work order as arrays of tasks, task lines, scheduled items and gauge readings.
 * WoPmComplete extends it.
 */
namespace Mellatra.Employees.Api.Models
{
    public class WoPmUpdate
    {
        public int WorkOrderID { get; set; }
        public PmTask[] Tasks { get; set; }
        public PmTaskLine[] TaskLines { get; set; }
        public PmScheduledItem[] ScheduledItems { get; set; }
        public GaugeReading[] GaugeReadings { get; set; }
    }
}
