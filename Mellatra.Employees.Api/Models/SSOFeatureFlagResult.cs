/*
 * A result type with no members, so it carries no data.
 */
namespace Mellatra.Employees.Api.Models
{
    public class SSOFeatureFlagResult
    {
    }
}
