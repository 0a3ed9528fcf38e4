/*
 * One task inside an inspection template section, linked by TemplateSectionId, with its
 * description, display order by Sequence, an integer Weight and a nullable DateInactive.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Template section task
    /// </summary>
    public class TemplateSectionTaskVM
    {
        public virtual int TemplateTaskId { get; set; }

        public virtual int TemplateSectionId { get; set; }

        public virtual string Description { get; set; }

        public virtual int Sequence { get; set; }

        public virtual int Weight { get; set; }

        public virtual DateTimeOffset? DateInactive { get; set; }
    }

#pragma warning restore CS1591
}
