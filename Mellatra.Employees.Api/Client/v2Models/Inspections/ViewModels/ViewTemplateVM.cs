using Mellatra.Model.Inspections;

using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Data needed to update inspection template screen
    /// </summary>
    public class ViewTemplateVM
    {
        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual ICollection<ScaleDefinitionVM> ScaleDefinitions { get; set; }

        public virtual int ScaleType { get; set; }

        /// <summary>
        /// Nullable, so a template can have no requires-correction value.
        /// </summary>
        public virtual int? RequiresCorrectionScaleValue { get; set; }

        public virtual int EmployeeCreatedId { get; set; }

        public virtual string EmployeeCreatedName { get; set; }

        public virtual DateTimeOffset DateCreated { get; set; }

        public virtual DateTimeOffset DateUpdated { get; set; }

        /// <summary>
        /// Template is considered unusable if is not null or in future and returs false for IsActive property
        /// </summary>
        public virtual Nullable<DateTimeOffset> DateInactive { get; set; }

        /// <summary>
        /// CanUpdate is a value sent with the data; nothing here derives it from DateInactive.
        /// </summary>
        public virtual bool CanUpdate { get; set; }
    }

#pragma warning restore CS1591
}
