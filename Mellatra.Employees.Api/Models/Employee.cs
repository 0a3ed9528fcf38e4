/*
 * A synced employee record. It holds names, phone and emergency contacts, and a device type and
 * address for each of Tr and Pm. It also holds availability, pool and vendor flags, and a role.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Employee : ISyncModel
    {
        public int ID { get; set; }
        public int PropertyID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string EmergencyEmail { get; set; }
        public string EmergencyPhone1 { get; set; }
        public string EmergencyPhone2 { get; set; }
        public string EmergencySms { get; set; }
        /// <summary>
        /// Tr and Pm each pair a DeviceType with an address string, and the two pairs are stored
        /// independently.
        /// </summary>
        public DeviceType TrDeviceType { get; set; }
        public string TrDeviceAddress { get; set; }
        public DeviceType PmDeviceType { get; set; }
        public string PmDeviceAddress { get; set; }
        public bool IsAvailableTr { get; set; }
        public bool IsAvailablePm { get; set; }
        public bool IsAvailablePi { get; set; }
        public bool IsPool { get; set; }
        public bool IsVendor { get; set; }
        public EmployeeRole Role { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
