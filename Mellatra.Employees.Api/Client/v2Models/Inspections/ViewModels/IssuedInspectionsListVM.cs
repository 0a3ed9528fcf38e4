/*
 * Row for a list of issued inspections, with template, status, property, building and assigned
 * employee data plus a list of floor names. ExpectedCompletionDateLocal converts the stored time
 * to the machine's zone for display.
 */
using System;
using System.Collections.Generic;

using Model = Mellatra.Model.Inspections;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Issued inspection list data
    /// </summary>
    public class IssuedInspectionsListVM
    {
        #region Methods

        /// <summary>
        /// The finalizer only drops the reference to the floor list when the object is collected.
        /// </summary>
        ~IssuedInspectionsListVM()
        {
            _floorList = null;
        }

        public System.DateTime ExpectedCompletionDateLocal
        {
            get
            {
                // LocalDateTime converts to the machine's time zone, so 17:00+00:00 reads as 12:00
                // on a UTC-5 machine; IanaTimeZoneId plays no part here.
                return this.ExpectedCompletionDate.LocalDateTime;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Starts as an empty list, but the setter accepts null, so FloorList can be null after
        /// assignment; FloorCount is set separately and is not derived from it.
        /// </summary>
        private List<String> _floorList = new List<String>();
        public List<String> FloorList
        {
            get { return _floorList; }
            set { _floorList = value; }
        }


        public virtual int FloorCount { get; set; }

        public virtual int InspectionId { get; set; }

        public virtual DateTimeOffset ExpectedCompletionDate { get; set; }


        public virtual int TemplateId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual global::Mellatra.Model.Inspections.InspectionStatus LastEvent { get; set; }


        public virtual int PropertyId { get; set; }

        public virtual string PropertyName { get; set; }


        public virtual string IanaTimeZoneId { get; set; }


        public virtual Nullable<int> BuildingId { get; set; }

        public virtual string BuildingName { get; set; }


        public virtual Nullable<int> EmployeeAssignedId { get; set; }

        public virtual string EmployeeAssignedName { get; set; }
        #endregion
    }

#pragma warning restore CS1591
}
