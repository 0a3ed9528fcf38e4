/*
 * Searches services with a POST to tr/services/search and splits the returned list into services
 * of the query's request type and all the others.
 */
using Mellatra.Core.Services;
using Mellatra.Core.ViewModels.Tr;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
    public class ServiceRepositoryImpl : IServiceRepository
    {
        readonly IHttpService httpService;

        public ServiceRepositoryImpl(IHttpService httpService)
        {
            this.httpService = httpService;
        }

        public async Task<ServicePickerView> GetServices(ServiceQuery query)
        {
            var list = await httpService.Post<IEnumerable<Service>>("tr/services/search", query);

            // Each service lands in exactly one array: a RequestTypeID equal to the query's goes
            // to RequestTypeServices, and any other goes to AllOtherServices.
            return new ServicePickerView
            {
                RequestTypeServices = list.Where(x => x.RequestTypeID == query.RequestTypeID).ToArray(),
                AllOtherServices = list.Where(x => x.RequestTypeID != query.RequestTypeID).ToArray()
            };
        }
    }
}
