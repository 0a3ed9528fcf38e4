/*
 * A PageableListBase subclass that adds only an empty constructor.
 */
namespace Mellatra.Paging
{
    public class LinqPageableList<T> : PageableListBase<T>
    {
        public LinqPageableList()
        {
        }
    }
}
