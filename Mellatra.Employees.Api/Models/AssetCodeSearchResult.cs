/*
 * Pairs a search outcome code with the equipment found by an asset code lookup.
 */
namespace Mellatra.Employees.Api.Models
{
    public class AssetCodeSearchResult
    {
        public AssetCodeSearchResultCode Code { get; set; }
        public Equipment Equipment { get; set; }
    }
}
