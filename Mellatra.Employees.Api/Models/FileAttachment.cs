/*
 * An attachment from BaseAttachment, bound to one work order.
 */
using Mellatra.Employees.Api.Client.Shared.Models;

namespace Mellatra.Employees.Api.Models
{
    public class FileAttachment : BaseAttachment
    {
        public int WorkOrderID { get; set; }
    }
}
