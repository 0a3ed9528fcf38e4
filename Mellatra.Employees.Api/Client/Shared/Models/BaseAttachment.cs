using System;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.Shared.Models
{
    /// <summary>
    /// Shared metadata for attachment types; subclasses add whatever else they carry.
    /// </summary>
    public abstract class BaseAttachment : ISyncModel
    {
        /// <summary>
        /// Attachment Id
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The size of the file in bytes
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// The file name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Last date of update
        /// </summary>
        public DateTime DateUpdated { get; set; }

        /// <summary>
        /// ToString prints the file name
        /// </summary>
        public override string ToString()
        {
            // Returns null when FileName is unset, so display code should allow for a null.
            return FileName;
        }
    }
}
