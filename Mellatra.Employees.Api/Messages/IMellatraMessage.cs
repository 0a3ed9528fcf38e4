/*
 * Empty marker interface with no members, for message types to implement.
 */
namespace Mellatra.Messages
{
    public interface IMellatraMessage
    {
    }
}
