/*
 * Gives row access by position and the selected row's id.
 */
namespace Mellatra.Android
{
    public interface IGeneralAdapter<T>
    {
        T GetItemAt(int position);

        int GetSelectedID();
    }
}
