/*
 * Row for a list of inspection templates, with its name, scale type as a raw integer, last update
 * time and active and corporate flags.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Inspection templates list VM
    /// </summary>
    public class InspectionTemplatesListVM
    {
        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual int ScaleType { get; set; }

        public virtual DateTimeOffset LastUpdateDate { get; set; }

        public virtual bool IsActive { get; set; }

        public virtual bool IsCorporate { get; set; }
    }

#pragma warning restore CS1591
}
