/*
 * A request type with a description; implements ISyncModel and carries DateUpdated.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class RequestType : ISyncModel
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
