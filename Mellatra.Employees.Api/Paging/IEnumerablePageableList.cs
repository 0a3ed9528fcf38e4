/*
 * An IPageableList that can also be enumerated directly.
 */
namespace Mellatra.Paging
{
    using System.Collections.Generic;

    public interface IEnumerablePageableList<T> : IPageableList<T>, IEnumerable<T>
    {
    }
}
