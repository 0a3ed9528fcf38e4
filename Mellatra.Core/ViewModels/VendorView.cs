/*
 * Flat vendor record with ID, name, type name, phone and fax, a separate set of After name, phone
 * and device address fields, and COI contact name, email and phone.
 */
namespace Mellatra.Core.ViewModels
{
    public class VendorView
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string VendorTypeName { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string AfterName { get; set; }
        public string AfterPhone { get; set; }
        public string AfterDeviceAddress { get; set; }
        public string COIContactName { get; set; }
        public string COIContactEmail { get; set; }
        public string COIContactPhone { get; set; }

    }
}
