/*
 * Pairs a search outcome code with the array of matching equipment.
 */
namespace Mellatra.Employees.Api.Models
{
    public class EquipmentSearchResult
    {
        public EquipmentSearchResultCode Code { get; set; }
        public Equipment[] EquipmentList { get; set; }
    }
}
