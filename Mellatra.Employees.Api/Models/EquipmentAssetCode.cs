/*
 * Pairs an equipment ID with its asset code string.
 */
namespace Mellatra.Employees.Api.Models
{
    public class EquipmentAssetCode
    {
        public int EquipmentId { get; set; }
        public string AssetCode { get; set; }
    }
}
