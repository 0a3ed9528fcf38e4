/*
 * Read-only per-user context: user and company ids, user type, partition, locale.
 */
namespace Mellatra.Model
{
    public interface IContext
    {
        int UserId { get; }

        int CompanyId { get; }

        UserType UserType { get; }

        string Partition { get; }

        string Locale { get; }
    }
}
