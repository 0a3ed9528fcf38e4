/*
 * One work order record held for sync. It carries its own text, priority, estimate, schedule and
 * assignment, the property, building and area it applies to, and a full set of equipment details:
 * make, model, serial, install and warranty dates, costs, condition and last assessment. It also
 * holds counts of attachments, tasks, scheduled items, gauge readings and history. Names travel
 * next to their IDs for property, building, assignee and equipment. It implements ISyncModel
 * through its DateUpdated timestamp.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class WorkOrderPm : ISyncModel
    {
        public int ID { get; set; }
        /// <summary>
        /// The display key and the sort key are separate strings.
        /// </summary>
        public string DisplayID { get; set; }
        public string SortID { get; set; }
        public string Title { get; set; }
        public string Instructions { get; set; }
        public string Reason { get; set; }
        public int Priority { get; set; }
        public int MinutesEstimated { get; set; }
        public int PropertyID { get; set; }
        public string PropertyName { get; set; }
        public int BuildingID { get; set; }
        public string BuildingName { get; set; }
        public int AreaID { get; set; }
        public string Floor { get; set; }
        public string Suite { get; set; }
        public int TradeID { get; set; }
        public int EmployeeAssignedID { get; set; }
        public string EmployeeAssignedFirstName { get; set; }
        public string EmployeeAssignedLastName { get; set; }
        /// <summary>
        /// When assigned to a pool, EmployeeAssignedID may still be set alongside this flag; both
        /// are kept.
        /// </summary>
        public bool IsAssignedToPool { get; set; }
        public bool ImmediateDispatch { get; set; }
        /// <summary>
        /// The schedule and dispatch dates are plain DateTime values, while completion and
        /// rejection are nullable, so those two can be absent.
        /// </summary>
        public DateTime DateScheduled { get; set; }
        public DateTime DateDispatched { get; set; }
        public DateTime? DateCompleted { get; set; }
        public DateTime? DateRejected { get; set; }
        public int EquipmentID { get; set; }
        public string EquipmentName { get; set; }
        public string EquipmentSystem { get; set; }
        /// <summary>
        /// EquipmentAssetCode and AssetCode are two separate fields; nothing here ties one to the
        /// other.
        /// </summary>
        public string EquipmentAssetCode { get; set; }
        public string EquipmentDetail { get; set; }
        public string EquipmentMake { get; set; }
        public string EquipmentModel { get; set; }
        public string EquipmentSerial { get; set; }
        public string AssetCode { get; set; }
        public DateTime DateInstall { get; set; }
        public DateTime DateWarrantyExpires { get; set; }
        /// <summary>
        /// Costs are decimal, unlike the double amounts in Service and WorkOrderService.
        /// </summary>
        public decimal InstallCost { get; set; }
        public decimal ReplacementCost { get; set; }
        public string EquipmentCondition { get; set; }
        /// <summary>
        /// Flags whether EquipmentCondition holds a valid value, as a separate field.
        /// </summary>
        public bool IsConditionValid { get; set; }
        public int EstimatedUsefulLife { get; set; }
        public string LastAssessmentComment { get; set; }
        public DateTime LastAssessmentDate { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless it is set.
        /// </summary>
        public EquipmentReference[] References { get; set; }
        public bool CheckMissingValues { get; set; }
        public bool IsImpairment { get; set; }
        public bool NotifySupervisor { get; set; }
        public string Notes { get; set; }
        public bool UnRead { get; set; }
        /// <summary>
        /// These counts are stored values, not computed from any array here.
        /// </summary>
        public int AttachmentCount { get; set; }
        public int EquipmentAttachmentCount { get; set; }
        public int TaskCount { get; set; }
        public int ScheduledItemCount { get; set; }
        public int GaugeReadingCount { get; set; }
        public int HistoryCount { get; set; }
        public int FirstTaskId { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
