using System;
using System.Linq;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Core.ViewModels;
using Cirrious.CrossCore;
using Serilog;

namespace Mellatra.Core
{
    /// <summary>
    /// Event args for for data sync progress.
    /// See Extensions
    /// </summary>
    public sealed class DataSyncEventArgs : EventArgs
    {
        /// <summary>
        /// The type of entity being sync'd
        /// </summary>
        public Type ObjectType { get; internal set; }

        /// <summary>
        /// The direction of the sync as in in, coming to this device from the server
        /// or out, going from this device to the server
        /// </summary>
        public DataSyncDirection Direction { get; internal set; }

        /// <summary>
        /// The number of entities inserted by the sync
        /// </summary>
        public int Creates { get; internal set; }

        /// <summary>
        /// The number of entities updated by the sync
        /// </summary>
        public int Updates { get; internal set; }

        /// <summary>
        /// The number of entities deleted by the sync
        /// </summary>
        public int Deletes { get; internal set; }

        /// <summary>
        /// The number of entities sent/pushed by the sync
        /// </summary>
        public int Sent { get; internal set; }

        /// <summary>
        /// The entities that were sent or inserted
        /// </summary>
        public object[] ObjectsCreated { get; internal set; }

        /// <summary>
        /// The entitites that were updated
        /// </summary>
        public object[] ObjectsUpdated { get; internal set; }

        /// <summary>
        /// The IDs of entities that were deleted
        /// </summary>
        public int[] DeletedIds { get; internal set; }

        /// <summary>Internal constructor</summary>
        internal DataSyncEventArgs()
        {

        }

        /// <summary>
        /// Returns true if anything changed --creates inserts or updates.
        /// This is useful for determining if the UI needs to refreshed.
        /// </summary>
        public bool HasChanges => Creates > 0 || Updates > 0 || Deletes > 0 || Sent>0;
    }
}
