/*
 * Inputs for creating a work order from an inspection task, naming requester, contact, tenant,
 * request type, trade and priority; due date and assignee are nullable, and IsDispatchImmediately
 * defaults to false.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class TaskWorkOrderCreateArgs
	{
		public virtual int InspectionTaskId { get; set; }

		public virtual int EmployeeRequestedId { get; set; }

		public virtual int ContactId { get; set; }

		public virtual int TenantId { get; set; }

		public virtual int RequestTypeId { get; set; }

		public virtual int TradeId { get; set; }

		public virtual int Priority { get; set; }

		public virtual string Description { get; set; }

		public virtual DateTimeOffset? DueDate { get; set; }

		public virtual int? EmployeeAssignedId { get; set; }

		public virtual bool IsDispatchImmediately { get; set; }
	}
}
