/*
 * A synced tenant contact with its tenant, property, building and area placement, its regular and
 * emergency contact details, a requester flag, a title and an external code.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Contact : ISyncModel
    {
        public int ID { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public int PropertyID { get; set; }
        public string PropertyName { get; set; }
        public int BuildingID { get; set; }
        public string BuildingName { get; set; }
        public int AreaID { get; set; }
        public string Floor { get; set; }
        public string Suite { get; set; }

        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string EmergencyEmail { get; set; }
        public string EmergencyPhone1 { get; set; }
        public string EmergencyPhone2 { get; set; }
        public string EmergencySms { get; set; }
        public bool IsRequester { get; set; }
        public string Title { get; set; }
        public string ExternalCode { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so an unset value is default(DateTime) rather than
        /// null.
        /// </summary>
        public DateTime DateUpdated { get; set; }
    }
}
