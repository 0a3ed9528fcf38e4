/*
 * Wraps one Email string as the arguments for an update send.
 */
namespace Mellatra.Employees.Api.Models
{
    public class SSOEmailUpdateSendArgs
    {
        public string Email { get; set; }
    }
}
