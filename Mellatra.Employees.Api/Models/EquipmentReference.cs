/*
 * A described reference text listed on an Equipment record.
 */
namespace Mellatra.Employees.Api.Models
{
    public class EquipmentReference
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string Reference { get; set; }
    }
}
