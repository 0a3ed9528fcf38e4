/*
 * Calls two employee email-verification endpoints through an HTTP service. A GET returns whether
 * verification is required, and a POST sends update arguments and returns the result. The HTTP
 * service is resolved from the MvvmCross container on first use and then kept in a field.
 */
using Mellatra.Core.Services;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
    public class SSOEmailVerificationRepositoryImpl : ISSOEmailVerificationRepository
    {
        private const string API_ENDPOINT_REQUIRES_VERIFICATION = "employees/email/requires-verification";
        private const string API_ENDPOINT_UPDATE_SEND_VERIFICATION = "employees/email/update-send-verification";

        private IHttpService httpService;
        public IHttpService HttpService
        {
            get
            {
                // The ?? keeps an instance that has already been resolved, so Resolve runs only
                // while the field is still null.
                httpService = httpService ?? Cirrious.CrossCore.Mvx.Resolve<IHttpService>();
                return httpService;
            }
        }

        public async Task<bool> RequiresVerification()
        {
            return await HttpService.Get<bool>(API_ENDPOINT_REQUIRES_VERIFICATION);
        }

        public async Task<SSOEmailUpdateSendResult> UpdateSendVerification(SSOEmailUpdateSendArgs ssoEmailUpdateSendArgs)
        {
            return await HttpService.Post<SSOEmailUpdateSendResult>(API_ENDPOINT_UPDATE_SEND_VERIFICATION, ssoEmailUpdateSendArgs);
        }    
    }
}
