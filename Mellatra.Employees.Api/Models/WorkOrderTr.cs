/*
 * A WorkOrderTr record held for sync. It covers the request and its request type, the property,
 * building and area, the tenant and contact, custom fields, the scheduled, dispatched and
 * completed dates, the assignee, a lease with two BillingRuleLevel values, and counts of
 * attachments, messages, history and services. It implements ISyncModel through DateUpdated.
 * Because Number and CustomField are JSON-ignored, JSON carries only DisplayID and CustomFields.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class WorkOrderTr : ISyncModel
    {
        public int ID { get; set; }
        public int RequestID { get; set; }
        public string DisplayID { get; set; }
        public string SortID { get; set; }
        /// <summary>The work order's number as the screens name it: <see cref="DisplayID"/>.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Number { get { return DisplayID; } set { DisplayID = value; } }
        public string Instructions { get; set; }
        /// <summary>
        /// Status here is a WorkOrderStatus, unlike the WoHistoryEvent status in
        /// EquipmentWorkOrder.
        /// </summary>
        public WorkOrderStatus Status { get; set; }
        public int Priority { get; set; }
        public int RequestTypeID { get; set; }
        public string RequestTypeDescription { get; set; }
        /// <summary>
        /// Boolean settings of the request type, property, area and tenant travel flattened next to
        /// their IDs.
        /// </summary>
        public bool RequestTypeIsBillable { get; set; }
        public int PropertyID { get; set; }
        public string PropertyName { get; set; }
        public bool PropertyShowServicesOnMobile { get; set; }
        public int BuildingID { get; set; }
        public string BuildingName { get; set; }
        public int AreaID { get; set; }
        public string Floor { get; set; }
        public string Suite { get; set; }
        public bool AreaIsCommon { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public string TenantPhoneNumber { get; set; }
        public bool TenantIsTaxExempt { get; set; }
        public int ContactID { get; set; }
        public string ContactName { get; set; }
        public string ContactPhoneNumber { get; set; }
        /// <summary>The custom fields as the local database keeps them: <see cref="CustomFields"/> as JSON.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public string CustomField
        {
            // A null array gives a null string, while an empty array serializes to "[]".
            get { return CustomFields == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(CustomFields); }
            // Null or empty input becomes an empty array, never null. So setting null and reading
            // it back gives "[]". Malformed JSON throws from DeserializeObject.
            set { CustomFields = string.IsNullOrEmpty(value) ? new CustomFields[0] : Newtonsoft.Json.JsonConvert.DeserializeObject<CustomFields[]>(value); }
        }
        /// <summary>
        /// This is the single store that both this property and CustomField read and write; it has
        /// no initializer, so it is null until set.
        /// </summary>
        public CustomFields[] CustomFields { get; set; }
        public DateTime DateScheduled { get; set; }
        public DateTime DateDispatched { get; set; }
        /// <summary>
        /// DateCompleted is a plain DateTime here, unlike in WorkOrderPm, so an unset value is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DateCompleted { get; set; }
        public int EmployeeAssignedID { get; set; }
        public string EmployeeAssignedFirstName { get; set; }
        public string EmployeeAssignedLastName { get; set; }
        public bool IsAssignedToPool { get; set; }
        public bool IsPendingInvoice { get; set; }
        /// <summary>
        /// LeaseID sits beside two BillingRuleLevel values named MissingLease and InactiveLease.
        /// </summary>
        public int LeaseID { get; set; }
        public BillingRuleLevel MissingLease { get; set; }
        public BillingRuleLevel InactiveLease { get; set; }
        /// <summary>
        /// These counts are stored values, not derived from any collection here.
        /// </summary>
        public int AttachmentCount { get; set; }
        public int MessageCount { get; set; }
        public int HistoryCount { get; set; }
        public int ServiceCount { get; set; }
        public bool UnRead { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
