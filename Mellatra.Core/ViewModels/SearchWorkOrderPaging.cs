namespace Mellatra.Core.ViewModels
{
    /// <summary>
    /// One entry of PagingView.Sorts. AddSort fills only Column and IsDescending, so DisplayName
    /// stays null.
    /// </summary>
    public class SortParameter
    {
        /// <summary>
        /// The friendly display name of the column
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Column name or path (EntityFramework Path like DepartmentID.Name) to sort by
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// Whether the sort is descending.  If true this is a DESC sort
        /// </summary>
        public bool IsDescending { get; set; }

    }
}
