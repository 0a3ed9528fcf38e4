/*
 * Arguments for creating a work order: non-nullable area, trade, priority and estimated minutes
 * with title and instructions, plus nullable ids for requester, assignee, inspection task, request
 * type, tenant, contact and equipment.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Tr.Args
{
    public class WoCreateArgs
    {
        public virtual Nullable<int> EmployeeRequestedId { get; set; }

        public virtual int AreaId { get; set; }

        public virtual string Instructions { get; set; }

        public virtual int Priority { get; set; }

        public virtual int TradeId { get; set; }

        /// <summary>
        /// A DateTime, not a DateTimeOffset as in the inspection models, so it carries no offset.
        /// </summary>
        public virtual Nullable<DateTime> DateScheduled { get; set; }

        public virtual Nullable<int> EmployeeAssignedId { get; set; }

        public virtual Nullable<int> InspectionTaskId { get; set; }

        public virtual Nullable<int> RequestTypeId { get; set; }

        public virtual Nullable<int> TenantId { get; set; }

        public virtual Nullable<int> ContactId { get; set; }

        public virtual Nullable<int> EquipmentId { get; set; }

        public virtual string Title { get; set; }

        public virtual int MinutesEstimated { get; set; }
    }
}
