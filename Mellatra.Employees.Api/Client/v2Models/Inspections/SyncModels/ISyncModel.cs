/*
 * Exposes a record's integer ID and the time it was last updated.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels
{
    public interface ISyncModel
    {
        int ID { get; }

        DateTimeOffset DateUpdated { get; }
    }
}
