/*
 * Declares per-entity file storage split into a cache directory and an unsynchronised directory,
 * with moves keyed by entity type and ID, plus cleanup.
 */
using System.IO;

namespace Mellatra.Core.Infrastructure
{
    public interface IFileStorageService
    {
        string CacheDirectory { get; }
        string UnSyncDirectory { get; }
	    FileInfo Get(System.Type entityType, int entityID);
        FileInfo MoveToCache(System.Type entityType, int entityID, string filePathToMove);
        FileInfo MoveToSync(System.Type entityType, int entityID, string filePathToMove);
        void CleanUpCacheFiles(bool deleteOnlyOldFiles);
        void DeleteAll();
    }
}
