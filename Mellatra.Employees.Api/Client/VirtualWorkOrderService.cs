/*
 * Client for the virtualworkorder service; its one call posts a schedule id and date as a JSON
 * object to generaterealwo and returns the SaveResult.
 */
using Mellatra.Employees.Api.Models;
using System;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class VirtualWorkOrderService : AbstractService
    {
        public VirtualWorkOrderService() : base("virtualworkorder") { }


        public Task<SaveResult> GenerateRealWorkOrder(int scheduleId, DateTime scheduleDate)
        {
            return this.SendJsonDataAsync<SaveResult>(GetUrl("generaterealwo"), "POST", new { scheduleId, scheduleDate });
        }
    }
}
