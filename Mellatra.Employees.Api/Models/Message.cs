/*
 * A synced message with subject, body and addresses. It holds the linked work order, request and
 * contact ids, the sending employee's name, and sent, received and update times.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Message : ISyncModel
    {
        public int ID { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public int WorkOrderID { get; set; }
        public int RequestID { get; set; }
        public int ContactID { get; set; }
        public string ContactName { get; set; }
        public int EmployeeFromID { get; set; }
        public string EmployeeFromFirstName { get; set; }
        public string EmployeeFromLastName { get; set; }
        /// <summary>
        /// All three times are non-nullable, so an unset one is default(DateTime).
        /// </summary>
        public DateTime DateSent { get; set; }
        public DateTime DateReceived { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
