/*
 * A communication recipient tied to a contact id, carrying tenant and property names.
 */
namespace Mellatra.Employees.Api.Models
{
    public class ContactRecipient : CommunicationRecipient
    {
        public int ContactID { get; set; }
        public string Tenant { get; set; }
        public string Property { get; set; }
    }
}
