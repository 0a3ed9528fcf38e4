/*
 * Declares a single callback that receives the position of the selected equipment.
 */
namespace Mellatra.Android.Activities.AssetTag
{
    public interface IListenEquipmentSelection
    {
        void equipmentSelected(int pos);
    }
}
