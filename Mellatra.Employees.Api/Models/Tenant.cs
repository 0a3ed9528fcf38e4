/*
 * A tenant with name, phone, notes, a property name and a property count. It implements ISyncModel
 * and carries DateUpdated.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Tenant : ISyncModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }
        public string PropertyName { get; set; }
        public int PropertyCount { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
