/*
 * Two picker modes: RequestType is 1, so All implicitly takes 2.
 */
namespace Mellatra.Core.ViewModels.Tr
{
    public enum ServicePickerType
    {
        RequestType = 1,
        All
    }
}
