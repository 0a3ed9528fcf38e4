/*
 * Sync model for an inspection template, carrying its name, creator and creation date, scale
 * definitions and sections, plus the ID and DateUpdated members used with ISyncModel.
 */
using System;
using System.Collections.Generic;
using Mellatra.Model;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels
{
	public class TemplateSM : ISyncModel
	{
		public virtual string Name { get; set; }

		/// <summary>
		/// Stays null until an inactive date is set.
		/// </summary>
		public virtual DateTimeOffset? DateInactive { get; set; }

		public virtual DateTimeOffset DateCreated { get; set; }

		public virtual int EmployeeCreatedId { get; set; }

		public virtual ICollection<ScaleDefinitionVM> ScaleDefinitions { get; set; }

		public virtual ICollection<TemplateSectionVM> Sections { get; set; }
		
		public virtual int ID { get; set; }
		
		public virtual DateTimeOffset DateUpdated { get; set; }
	}
}
