/*
 * Fields for an OAuth authorization-code exchange with PKCE: the code verifier, the code, and the
 * redirect_uri, scope, client_id and client_secret.
 */
namespace Mellatra.Employees.Api.Models
{
    public class SingleSignOnData
    {
        public string CodeVerifier { get; set; }
        public string Code { get; set; }
        public string redirect_uri { get; set; }
        public string scope { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
    }
}
