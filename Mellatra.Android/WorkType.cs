/*
 * Declares two constants, Mine and Manager, in the Mellatra.Android namespace.
 */
namespace Mellatra.Android
{
    public enum WorkType
    {
        Mine,
        Manager
    }
}
