/*
 * A PageableListBase subclass with nothing but an empty constructor.
 */
namespace Mellatra.Paging
{
    public class StaticPageableList<T> : PageableListBase<T>
    {
        public StaticPageableList()
        {
        }
    }
}
