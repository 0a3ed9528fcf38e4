/*
 * Kinds of search screen: the general search and four directories.
 */
namespace Mellatra.Android.Activities.Search
{
    public enum SearchType
    {
        Search,
        Directory_Contacts,
        Directory_Employees,
        Directory_Tenants,
        Directory_Vendors
    }
}
