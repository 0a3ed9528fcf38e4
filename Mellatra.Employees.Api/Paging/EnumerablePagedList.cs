/*
 * Read-only enumerable view that forwards the paging properties, the items and indexing to a
 * PageableListBase. The parameterless form wraps an empty StaticPageableList. The other form uses
 * the given list only when it derives from PageableListBase, so reads and writes go to that same
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mellatra.Paging
{
    public class EnumerablePagedList<T> : IEnumerablePageableList<T>, IPageableList<T>, IReadOnlyList<T>
    {
        private readonly PageableListBase<T> _base;

        public EnumerablePagedList()
        {
            _base = new StaticPageableList<T>();
        }

        public EnumerablePagedList(IPageableList<T> other)
        {
            // The as cast yields null for any other IPageableList implementation, and every member
            // then reads through that null.
            _base = other as PageableListBase<T>;
        }

        #region Enumerable functionality

        public IEnumerator<T> GetEnumerator()
        {
            return _base.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            // Adding is refused; items change only through the Items setter.
            throw new NotSupportedException();
        }

        #endregion


        public int TotalItemCount
        {
            get { return _base.TotalItemCount; }
            set { _base.TotalItemCount = value; }
        }

        public int PageCount
        {
            get { return _base.PageCount; }
            set { _base.PageCount = value; }
        }

        public int PageSize
        {
            get { return _base.PageSize; }
            set { _base.PageSize = value; }
        }

        public int PageNumber
        {
            get { return _base.PageNumber; }
            set { _base.PageNumber = value; }

        }

        public List<T> Items
        {
            get { return _base.Items; }
            set { _base.Items = value; }
        }

        public int Count
        {
            get { return _base.Count; }
            // This forwards to the base class, whose Count setter discards the value.
            set { _base.Count = value; }
        }

        public T this[int index]
        {
            get { return _base[index]; }
        }

        public IEnumerablePageableList<T> AsEnumerable()
        {
            // This returns the same view rather than a new wrapper.
            return this;
        }
    }
}
