namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    /// <summary>
    /// For template histories in order to provide only template names
    /// </summary>
    public class TemplateMetadataVM
    {
        /// <summary>
        /// There is no DateInactive or IsActive, so inactive templates look the same as active ones
        /// here.
        /// </summary>
        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }
    }
#pragma warning restore CS1591
}
