/*
 * Fetches SSO feature flags from anonymous/features with no query arguments, on a service whose
 * base route is empty.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client
{
    public class SSOFeatureFlagService : AbstractService
    {
        public SSOFeatureFlagService() : base("")
        {
        }
        public SSOFeatureFlagResult SSOFeatureFlag()
        {
            var result = Get<SSOFeatureFlagResult>(GetUrl("anonymous/features"), null);
            return result;
        }
    }
}
