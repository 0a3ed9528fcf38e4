/*
 * Flat contact record with no behaviour, combining the contact's own details with the names and
 * IDs of its tenant, property, building and area.
 */
using System;

namespace Mellatra.Core.ViewModels
{
    public class ContactView
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public string PropertyName { get; set; }
        public int PropertyID { get; set; }
        /// <summary>
        /// Boolean here is the same System.Boolean type as bool, which is why System is imported.
        /// </summary>
        public Boolean PropertyHasTR { get; set; }
        public string BuildingName { get; set; }
        public int BuildingID { get; set; }
        public int AreaID { get; set; }
        public string Floor { get; set; }
        public string Suite { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string EmergencyEmail { get; set; }
        public string EmergencyPhone1 { get; set; }
        public string EmergencyPhone2 { get; set; }
        public string EmergencySms { get; set; }
        public bool IsRequester { get; set; }
        public string Title { get; set; }
        public string ExternalCode { get; set; }
    }
}
