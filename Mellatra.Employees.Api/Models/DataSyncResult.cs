/*
 * Carries one sync response: a hash, the created and updated records, and the ids of deleted ones.
 */
namespace Mellatra.Employees.Api.Models
{
    public class DataSyncResult<T>
    {
        public string Hash { get; set; }
        public T[] Creates { get; set; }
        public T[] Updates { get; set; }
        public int[] Deletes { get; set; }

        /// <summary>
        /// True if any of the three arrays is non-null and non-empty; all null counts as no
        /// changes.
        /// </summary>
        public bool HasChanges
        {
            get { return (Creates != null && Creates.Length > 0) || (Updates != null && Updates.Length > 0) || (Deletes != null && Deletes.Length > 0); }
        }
    }
}
