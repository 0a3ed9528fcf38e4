/*
 * An attachment from BaseAttachment, bound to one piece of equipment by EquipmentID.
 */
using Mellatra.Employees.Api.Client.Shared.Models;

namespace Mellatra.Employees.Api.Models
{
    public class EquipmentAttachment : BaseAttachment
    {
        public int EquipmentID { get; set; }
    }
}
