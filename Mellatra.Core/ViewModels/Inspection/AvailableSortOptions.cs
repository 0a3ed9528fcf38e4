/*
 * Three sort choices numbered from 1, so the default value 0 names none of them.
 */
namespace Mellatra.Core.ViewModels.Inspection
{
    public enum AvailableSortOptions
    {
        ExpectedCompletionDate = 1,
        CompletedOn = 2,
        Building = 3
    }
}
