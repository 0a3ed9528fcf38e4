/*
 * Base class for one page of items together with its paging figures. The validating constructor
 * checks its arguments, derives PageCount from the total and the page size, and copies the items
 * into its own list. The copy constructor runs another list's values through that same validation.
 * After construction every property can be set freely and nothing is checked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mellatra.Paging
{
    public abstract class PageableListBase<T> : IPageableList<T>
    {
        protected List<T> ItemsList;

        protected PageableListBase()
        {
            ItemsList = new List<T>(0);
        }

        protected PageableListBase(IEnumerable<T> items, int pageNumber, int pageSize, int totalItemCount)
        {
            // Argument validation
            if (items == null) throw new ArgumentNullException("items");
            // Page numbers start at 1.
            if (pageNumber < 1) throw new ArgumentOutOfRangeException("pageNumber", pageNumber, "PageNumber cannot be below 1.");
            if (pageSize < 0) throw new ArgumentOutOfRangeException("pageSize", pageSize, "PageSize cannot be less than 0.");

            var itemList = items as IList<T> ?? items.ToList();

            // A page may hold fewer items than PageSize but never more.
            if (pageSize < itemList.Count) throw new ArgumentOutOfRangeException("pageSize", pageSize, "PageSize cannot be less than the number of items.");
            if (totalItemCount < itemList.Count) throw new ArgumentOutOfRangeException("totalItemCount", totalItemCount, "TotalItemCount cannot be less than the number of items.");

            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalItemCount = totalItemCount;
            // A total of 25 with a page size of 10 gives ceil(2.5), which is 3 pages. A total of 0
            // still reports 1 page.
            PageCount = TotalItemCount > 0
                ? (int)Math.Ceiling(TotalItemCount / (double)PageSize)
                : 1;

            // Copying detaches the page from the caller's list, so later changes to that list are
            // not seen here.
            ItemsList = new List<T>(itemList.ToArray());
        }

        /// <summary>
        /// The other list's items and figures are validated again by the main constructor.
        /// </summary>
        protected PageableListBase(IPageableList<T> other)
            : this(other.Items, other.PageNumber, other.PageSize, other.TotalItemCount)
        {
            
        }

        public List<T> Items { get { return ItemsList; } set { ItemsList = value; } }

        public int TotalItemCount { get; set; }

        public int PageCount { get; set; }

        public int PageSize { get; set; }

        public int PageNumber { get; set; }

        public int Count
        {
            get { return ItemsList.Count; }
            // The value is ignored, so Count always reflects ItemsList.
            set { }
        }

        public T this[int index]
        {
            get { return ItemsList[index]; }
        }

        public IEnumerablePageableList<T> AsEnumerable()
        {
            // The wrapper shares this instance, so changes made through it show up here.
            return new EnumerablePagedList<T>(this);
        }
    }
}
