/*
 * One history entry of a work order: the event, its date, the time taken, notes, the employee it
 * concerns and the employee who updated it, each with names. WoTaskId is nullable, so an entry
 * need not point at a task; TaskDescription travels with it.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class WoHistory : ISyncModel
    {
        public int ID { get; set; }
        public int WorkOrderID { get; set; }
        public int? WoTaskId { get; set; }
        public string TaskDescription { get; set; }
        public WoHistoryEvent Event { get; set; }
        public DateTime Date { get; set; }
        public int TimeTaken { get; set; }
        public string Notes { get; set; }
        public int EmployeeID { get; set; }
        public string EmployeeFirstName { get; set; }
        public string EmployeeLastName { get; set; }
        public int EmployeeUpdatedID { get; set; }
        public string EmployeeUpdatedFirstName { get; set; }
        public string EmployeeUpdatedLastName { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
