namespace Mellatra.Paging
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a page of items
    /// </summary>
    public interface IPageableList<T>
    {
        /// <summary>
        /// Number of items across all pages
        /// </summary>
        int TotalItemCount { get; }
        
        /// <summary>
        /// Number of pages
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// Maximum number of items per page
        /// </summary>
        int PageSize { get; }

        /// <summary>
        /// Page number, starts at 1
        /// </summary>
        int PageNumber { get; }

        /// <summary>
        /// Items for this page
        /// </summary>
        List<T> Items { get; }

        /// <summary>
        /// Number of items in <see cref="Items"/>
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns the item at a particular index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        T this[int index] { get; }

        /// <summary>
        /// Returns this type as IEnumerablePageableList
        /// </summary>
        /// <returns></returns>
        IEnumerablePageableList<T> AsEnumerable();
    }
}
