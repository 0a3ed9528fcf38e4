/*
 * Sync model for one inspection task result, implementing ISyncModel through ID and DateUpdated
 * and carrying the task's notes, scale, correction flag and attachment metadata.
 */
using System;
using System.Collections.Generic;
using Mellatra.Model;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels
{
	public class InspectionTaskSM : ISyncModel
	{
		public virtual int TemplateTaskId { get; set; }

		public virtual int InspectionId { get; set; }

		public virtual int? AreaId { get; set; }

		public virtual string Notes { get; set; }
		
		public virtual bool RequiresCorrection { get; set; }

		public virtual int? ScaleId { get; set; }

		public virtual ICollection<TaskAttachmentMetadataVM> Attachments { get; set; }
		
		/// <summary>
		/// Nullable, so a task may carry no work order id.
		/// </summary>
		public virtual int? WorkOrderId { get; set; }
		
		public virtual int ID { get; set; }
		
		public virtual DateTimeOffset DateUpdated { get; set; }
	}
}
