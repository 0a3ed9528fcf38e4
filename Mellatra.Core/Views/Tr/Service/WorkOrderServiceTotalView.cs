using System.Collections.Generic;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Views.Tr.Service
{
    /// <summary>
    /// Bundles work order services with a lease and a lease count.
    /// </summary>
    public class WorkOrderServiceTotalView
    {
        public IEnumerable<WorkOrderService> WorkOrderServices { get; set; }
        public Lease Lease { get; set; }
        public int LeaseCount { get; set; }
    }
}
