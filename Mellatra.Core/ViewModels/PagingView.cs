using System.Collections.Generic;

namespace Mellatra.Core.ViewModels
{
	public class PagingView
	{
        public IList<SortParameter> Sorts { get; set; }

		public int Page { get; set; }
		public int MaxResults { get; set;}

		/// <summary>
		/// Defaults are page 1, 20 results and no sorts. Sorts starts non-null, so AddSort can
		/// always add to it.
		/// </summary>
		public PagingView()
		{
			Page = 1;
			MaxResults = 20;
            Sorts = new List<SortParameter>();
		}

        /// <summary>
        /// Add a sort option to the view
        /// </summary>
        /// <param name="column">Name of the sql column or field to sort by</param>
        /// <param name="descending">If true this is a DESC sort</param>
        /// <returns>The updated view</returns>
        public PagingView AddSort(string column, bool descending = false)
        {
            // Sorts keep the order they were added in, and duplicates are not removed. Returning
            // this allows chaining, e.g. AddSort("Name").AddSort("ID", true).
            Sorts.Add(new SortParameter() { Column = column, IsDescending = descending });
            return this;
        }
	}
}
