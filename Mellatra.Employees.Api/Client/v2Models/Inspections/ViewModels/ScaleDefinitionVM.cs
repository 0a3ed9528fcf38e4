/*
 * One entry of a template's score scale: its label, an optional number and whether picking it
 * counts as a failure.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    public class ScaleDefinitionVM
    {
        /// <summary>
        /// A constant shared by the class, so Newtonsoft.Json does not write it per instance.
        /// </summary>
        public const Int32 MaxScale = 5;

        public virtual int TemplateId { get; set; }

        public virtual int ScaleId { get; set; }

        public virtual string Text { get; set; }

        public virtual int? Value { get; set; }

        public virtual bool IsFailure { get; set; }
    }
#pragma warning restore CS1591
}
