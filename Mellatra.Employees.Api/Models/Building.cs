/*
 * A synced building with its name, owning property id and last update time.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Building : ISyncModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int PropertyID { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
