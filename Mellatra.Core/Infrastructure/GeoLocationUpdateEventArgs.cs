/*
 * Carries one GeoLocation, which GeoDispatchService raises through LocationUpdated for each
 * reported fix.
 */
using System;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;

namespace Mellatra.Core.Infrastructure
{
    public class GeoLocationUpdateEventArgs : EventArgs
    {
        public GeoLocationUpdateEventArgs(GeoLocation location)
        {
            Location = location;
        }

        public GeoLocation Location { get; private set; }
    }
}
