/*
 * A Query that also filters by communication ID.
 */
namespace Mellatra.Employees.Api.Models
{
    public class RecipientQuery : Query
    {
        public int CommunicationID { get; set; }

        public override string ToQueryString()
        {
            var sb = new System.Text.StringBuilder(base.ToQueryString());

            // Added only above zero, after the base string. For example, Top 10 with
            // CommunicationID 7 gives ?$top=10&communicationid=7.
            if (CommunicationID > 0) sb.AppendFormat("&communicationid={0}", CommunicationID);

            return sb.ToString();
        }
    }
}
