/*
 * Pairs an access token string with a refresh token string.
 */
namespace Mellatra.Employees.Api.Models
{
    public class AuthenticationResult
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
