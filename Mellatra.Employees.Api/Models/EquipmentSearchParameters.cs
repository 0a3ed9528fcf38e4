/*
 * Location filters for equipment: property and building IDs plus floor and suite text.
 */
namespace Mellatra.Employees.Api.Models
{
    public class EquipmentSearchParameters
    {
        public int PropertyId { get; set; }
        public int BuildingId { get; set; }
        public string Floor { get; set; }
        public string Suite { get; set; }
    }
}
