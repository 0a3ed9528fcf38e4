/*
 * Holds an employee's geo-dispatch settings as read by Newtonsoft.Json, defaulting to disabled,
 * Unavailable status, GPS mode and an empty availability list. The copy constructor builds new
 * EmployeeVacation and EmployeeAvailability objects so the copy can be edited apart from its
 * source; Clone is shallow instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
    public class GeoDispatchConfig
    {
        /// <summary>
        /// Bound to the JSON name GeoDispatchEnabled; with NullValueHandling.Ignore a JSON null
        /// here is skipped on read, so the false default stays, and the same holds for Status and
        /// GpsMode below.
        /// </summary>
        [JsonProperty(propertyName: "GeoDispatchEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { get; set; } = false;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public EmployeeStatus Status { get; set; } = EmployeeStatus.Unavailable;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public GPSMode GpsMode { get; set; } = GPSMode.GPS;

        [JsonProperty("EmployeeVacation")]
        public EmployeeVacation Vacation { get; set; }

        /// <summary>
        /// A JSON null is skipped, so the list stays empty rather than null; Vacation has no such
        /// setting and can be null.
        /// </summary>
        [JsonProperty("EmployeeAvailability", NullValueHandling = NullValueHandling.Ignore)]
        public List<EmployeeAvailability> Availability { get; set; } = new List<EmployeeAvailability>();

        public GeoDispatchConfig()
        {

        }

        //deep copy
        public GeoDispatchConfig(GeoDispatchConfig prevConfig)
        {
            Enabled = prevConfig.Enabled;
            Status = prevConfig.Status;
            GpsMode = prevConfig.GpsMode;

            if (prevConfig.Vacation != null)
            {
                this.Vacation = new EmployeeVacation()
                {
                    VacationId = prevConfig.Vacation.VacationId,
                    DateFrom = prevConfig.Vacation.DateFrom,
                    DateTo = prevConfig.Vacation.DateTo
                };
            }

            // Entries are copied one by one into the empty list from the field initializer, so the
            // copy shares no EmployeeAvailability objects with prevConfig.
            if (prevConfig.Availability != null)
            {
                foreach (var avail in prevConfig.Availability)
                {
                    this.Availability.Add(new EmployeeAvailability()
                    {
                        DayOfWeek = avail.DayOfWeek,
                        TimeFrom = avail.TimeFrom,
                        TimeTo = avail.TimeTo
                    });
                }
            }
        }

        public GeoDispatchConfig Clone()
        {
            // MemberwiseClone copies field values only, so the clone shares the same Vacation
            // object and Availability list, and a change to either shows in both.
            return (GeoDispatchConfig)this.MemberwiseClone();
        }
    }

}
