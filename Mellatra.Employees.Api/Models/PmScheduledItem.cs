/*
 * A synced scheduled item on a work order, with a Sequence number, description, type, location and
 * an integer State.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class PmScheduledItem : ISyncModel
    {
        public int ID { get; set; }
        public int WorkOrderID { get; set; }
        public int Sequence { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Location { get; set; }
        public int State { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
