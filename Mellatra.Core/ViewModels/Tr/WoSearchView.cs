/*
 * Carries work-order search filters as text fields for location, people and request type, plus a
 * flag to include closed orders, alongside whatever paging state PagingView provides.
 */
namespace Mellatra.Core.ViewModels.Tr
{
    public class WoSearchView : PagingView
    {
        #region Properties

            public string PropertyName { get; set; }
            public string BuildingName { get; set; }
            public string TenantName { get; set; }
            public string ContactName { get; set; }
            public string Floor { get; set; }
            public string Suite { get; set; }
            public string RequestTypeDescription { get; set; }
            public bool IncludeClosed { get; set; }

        #endregion Properties
    }
}
