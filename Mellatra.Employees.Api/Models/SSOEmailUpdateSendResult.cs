/*
 * Declares no members, so an instance carries no data.
 */
namespace Mellatra.Employees.Api.Models
{
    public class SSOEmailUpdateSendResult
    {
    }
}
