/*
 * Declares the geo-dispatch service. It covers configuration that can be fetched, updated, saved
 * and reset; employee status, vacation and availability; and device location tracking that raises
 * LocationUpdated.
 */
using System;
using System.Threading.Tasks;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;

namespace Mellatra.Core.Infrastructure
{
    /// <summary>
    /// The explicit values 1 to 3 run from lowest to highest accuracy, so
    /// default(GeoLocationUpdateAccuracy), which is 0, names no member.
    /// </summary>
    public enum GeoLocationUpdateAccuracy
    {
        Low = 1,
        Balanced = 2,
        High = 3
    }

    public interface IGeoDispatchService
    {
        bool FeatureAvailable { get; }
        Task FetchConfig();
        Task<SaveResult> UpdateConfig();
        void SaveConfig();
        void ResetConfig();
        Task<SaveResult> UpdateStatus(EmployeeStatus status);

        bool PermissionGranted { get; }
        bool Enabled { get; set; }
        GPSMode GpsMode { get; set; }
        EmployeeStatus EmployeeStatus { get; set; }
        EmployeeVacation Vacation { get; set; }
        System.Collections.Generic.List<EmployeeAvailability> Availability { get; set; }
        
        void Start();
        void Stop();
        void Restart();

        void StartLocationUpdates();
        void StopLocationUpdates();
        GeoLocation LastLocation { get; set; }
        bool TrackingLocation { get; }

        event EventHandler<GeoLocationUpdateEventArgs> LocationUpdated;
    }
}
