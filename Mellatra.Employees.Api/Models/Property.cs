/*
 * A synced property with its name, a set of Has flags, its update time and a flag for showing
 * services on mobile.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Property : ISyncModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool HasTR { get; set; }
        public bool HasPM { get; set; }
        public bool HasVS { get; set; }
        public bool HasSurvey { get; set; }
        public bool HasCommunication { get; set; }
        public bool HasEmergency { get; set; }
        public bool HasVendorCOI { get; set; }
        public bool HasTenantCOI { get; set; }
        public bool HasInspections { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool ShowServicesOnMobile { get; set; }
    }
}
