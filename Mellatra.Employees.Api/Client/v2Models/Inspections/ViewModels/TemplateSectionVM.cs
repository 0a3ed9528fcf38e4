using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    /// <summary>
    /// section UI info
    /// </summary>
    public class TemplateSectionVM
    {
        public virtual int TemplateId { get; set; }

        public virtual int TemplateSectionId { get; set; }

        /// <summary>
        /// Section title
        /// </summary>
        public virtual string Title { get; set; }

        /// <summary>
        /// Sequence ordenment for UI
        /// </summary>
        public virtual int Sequence { get; set; }

        /// <summary>
        /// Section tasks
        /// </summary>
        public virtual ICollection<TemplateSectionTaskVM> Tasks { get; set; }

        /// <summary>
        /// Nullable, so a section can have no total score.
        /// </summary>
        public virtual int? TotalSectionScore { get; set; }

        /// <summary>
        /// Section and task each carry their own DateInactive; one does not set the other.
        /// </summary>
        public virtual DateTimeOffset? DateInactive { get; set; }
    }
#pragma warning restore CS1591
}
