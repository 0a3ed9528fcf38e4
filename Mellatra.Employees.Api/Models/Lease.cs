/*
 * A lease record. It holds external codes, its own property, building, floor and suite, and a
 * tenant name. It also has a second property and building pair under the AreaLease prefix, plus
 * address codes.
 */
namespace Mellatra.Employees.Api.Models
{
    public class Lease
    {
        public int ID { get; set; }
        public bool IsActive { get; set; }
        public string ExternalCode { get; set; }
        public string ExternalUnitCode { get; set; }
        public string LeasePropertyName { get; set; }
        public int LeasePropertyID { get; set; }
        public string LeaseBuildingName { get; set; }
        public int LeaseBuildingID { get; set; }
        public string Floor { get; set; }
        public string Suite { get; set; }
        public string Tenant { get; set; }
        /// <summary>
        /// The AreaLease pair is stored separately from the LeaseProperty and LeaseBuilding pair,
        /// and nothing here keeps the two pairs equal.
        /// </summary>
        public string AreaLeasePropertyName { get; set; }
        public int AreaLeasePropertyID { get; set; }
        public string AreaLeaseBuildingName { get; set; }
        public int AreaLeaseBuildingID { get; set; }
        public string ExternalAddressCode { get; set; }
        public string ExternalAltAddressCode { get; set; }
    }
}
