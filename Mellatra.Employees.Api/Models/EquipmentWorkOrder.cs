/*
 * A flat record of one work order: its type, title, priority, schedule and dispatch dates,
 * assigned employee with names, a Frequency with a Period, and its list of WorkOrderTask entries.
 * Its status is a WoHistoryEvent, the same event type that WoHistory and WoPmActionArgs carry.
 */
using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Models
{
    public class EquipmentWorkOrder
    {
        public int Id { get; set; }
        public string DisplayId { get; set; }
        public WorkOrderType WorkOrderType { get; set; }
        public string WorkOrderTitle { get; set; }
        public WoHistoryEvent WorkOrderStatus { get; set; }
        public int Priority { get; set; }
        public DateTime ScheduleDate { get; set; }
        public DateTime DispatchDate { get; set; }
        public int AssignedToEmployeeId { get; set; }
        public string AssignedToFirstName { get; set; }
        public string AssignedToLastName { get; set; }
        public Frequency Frequency { get; set; }
        public int Period { get; set; }
        public IList<WorkOrderTask> Tasks { get; set; }
    }
}
