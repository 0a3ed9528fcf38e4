/*
 * Holds one synced area: its property and building ids and names, floor, suite and three flags.
 * Like every ISyncModel type shown, it carries an int ID and a DateUpdated.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Area : ISyncModel
    {
        public int ID { get; set; }

        public int PropertyID { get; set; }

        public string PropertyName { get; set; }

        public int BuildingID { get; set; }

        public string BuildingName { get; set; }

        public string Floor { get; set; }

        public string Suite { get; set; }

        public bool IsTr { get; set; }

        public bool IsPm { get; set; }

        public bool IsCommon { get; set; }

        public DateTime DateUpdated { get; set; }
    }
}
