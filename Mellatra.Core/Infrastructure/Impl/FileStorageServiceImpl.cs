/*
 * Stores attachment files in two areas, the cache directory and the unsync directory, each holding
 * one subdirectory per entity named "FA-" or "EA-" plus its ID. The constructor creates both
 * directories, copies files from the old public /sdcard/aa folders on Android API 23 and later,
 * and starts a timer that removes cache files not accessed within MAX_FILECACHE_AGE. Get looks in
 * the cache before the unsync area, and the two Move methods copy a file into the entity's
 * subdirectory of one area.
 */
using Mellatra.Core.Sql;
using Mellatra.Employees.Api.Models;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Timers;
using Android.OS;

namespace Mellatra.Core.Infrastructure.Impl
{
	class FileStorageServiceImpl : IFileStorageService
	{
		public string CacheDirectory {
			get {
                return Constants.CacheDirectory;
			}
		}
		public string UnSyncDirectory {
			get {
				return Constants.UnSyncDirectory;
			}
		}
        /// <summary>
        /// Set at the end of the constructor; until then CleanUpCacheFiles does nothing.
        /// </summary>
        private bool startedUp = false;
        private readonly System.Timers.Timer timer = new System.Timers.Timer(Constants.FILE_CACHE_CLEANUP_TIMER);

        public FileStorageServiceImpl()
		{
            if (!Directory.Exists(CacheDirectory)) {
                Directory.CreateDirectory(CacheDirectory);
            }
            if (!Directory.Exists(UnSyncDirectory)) {
                Directory.CreateDirectory(UnSyncDirectory);
            }

            // API level 23 is Android 6.0. The migration runs on every construction and returns
            // early for each folder that no longer exists.
            if ((int)Build.VERSION.SdkInt >= 23)
                this.MigrateAndroidPublicAADirs();
            // Set up the periodic cache cleanup
			timer.Elapsed += (s, e) => CleanUpCacheFiles(true);
			timer.Start();
			startedUp = true;
		}

		/// <summary>
		/// Returns null when neither area holds a file for the entity.
		/// </summary>
		public FileInfo Get(Type entityType, int entityID)
		{
			// expired cache files are cleaned up periodically,
			// so we can safely check the cache first
			return GetFile(entityType, entityID, true) ?? GetFile(entityType, entityID, false);
			// which returns null if not found
		}

		/// <summary>
		/// File.Copy with overwrite is used, so the source file stays where it is.
		/// </summary>
		public FileInfo MoveToCache(Type entityType, int entityID, string filePathToMove)
		{
			return MoveFile(entityType, entityID, filePathToMove, true);
		}

		public FileInfo MoveToSync(Type entityType, int entityID, string filePathToMove)
		{
			return MoveFile(entityType, entityID, filePathToMove, false);
		}

		public void CleanUpCacheFiles(bool deleteOnlyIfOld)
        {
            if (!startedUp) 
                return;
            // Searches all entity subdirectories. With deleteOnlyIfOld set, age is measured from
            // LastAccessTime; for example, if MAX_FILECACHE_AGE were 7 days, a file last read 8
            // days ago is deleted. The emptied directories are left in place.
            Directory.GetFiles(CacheDirectory, "*.*", SearchOption.AllDirectories)
			         .Each(x => {
						 var fileInfo = new FileInfo(x);
						 if (!deleteOnlyIfOld) {
							 fileInfo.TryDelete();
            			} else {
                			DateTime expiration = fileInfo.LastAccessTime.Add(Constants.MAX_FILECACHE_AGE);
							if (expiration < DateTime.Now) {
						        fileInfo.TryDelete();
							}
						 }
					 });
		}
        private void MigrateAndroidPublicAADirs()
        {
            string aa_dir = "/sdcard/aa";
            string cache_dir = aa_dir + "/cache";
            string unsync_dir = aa_dir + "/unsync";

            //Backup the public dirs to the private space; delete the public dirs when done
            try {
                this.MigrateAndroidPublicDir(cache_dir, Constants.CacheDirectory);
                this.MigrateAndroidPublicDir(unsync_dir, Constants.UnSyncDirectory);
            }
            catch (Exception ex) {
                Log.Warning("Public AA folder migration skipped. Reason: " + ex.ToString());
            }
        }

        private void MigrateAndroidPublicDir(string aa_dir, string target_dir)
        {
            // Limits the recursive delete below to folders under /sdcard/aa/.
            if (!aa_dir.StartsWith("/sdcard/aa/"))
                throw new Exception("Invalid AA folder");

            if (!Directory.Exists(aa_dir))
            {
                Log.Information("MigrateAndroidPublicDir: " + aa_dir + " doesn't exist! Skipping migration.");
                return;
            }

            // migrate
            Directory.GetFiles(aa_dir, "*.*", SearchOption.AllDirectories).ToList().ForEach(src_file =>
            {
                // The part after aa_dir, with its leading slash, is appended to the target; for
                // example /sdcard/aa/cache/FA-5/a.pdf becomes CacheDirectory + "/FA-5/a.pdf".
                string tgt_file = target_dir + src_file.Substring(aa_dir.Length);
                Log.Information("Migrate AA public file " + src_file + " to private file area " + tgt_file);

                //create parent directory if not there
                string parent_dir = Path.GetDirectoryName(tgt_file);
                if (!Directory.Exists(parent_dir))
                    Directory.CreateDirectory(parent_dir);

                // Overwrite is allowed so a migration that ran partway can be repeated.
                File.Copy(src_file, tgt_file, true);
            });

            // The public folder is deleted only after every copy succeeded; any exception leaves
            // it in place and is logged by MigrateAndroidPublicAADirs.
            Directory.GetFiles(target_dir, "*.*", SearchOption.AllDirectories).ToList()
                .ForEach(x => Log.Information("Migrated file:" + x));

            // Cleanup original
            Directory.Delete(aa_dir, true);

            Log.Information("Migration complete for: " + aa_dir);
        }
        /// <summary>
        /// Deletes every cache file regardless of age, then every file in the unsync area.
        /// </summary>
        public void DeleteAll()
		{
			CleanUpCacheFiles(false);
            Directory.GetFiles(UnSyncDirectory, "*.*", SearchOption.AllDirectories)
				.ToList()
				.ForEach(x => new FileInfo(x).TryDelete());
		}

		private FileInfo GetFile(Type entityType, int entityID, bool fromCache)
		{
            FileInfo fi = null;
            string dir = this.GetEntityDirectory(entityType, entityID, fromCache);
			//only 1 file per entity per directory 
			if (Directory.Exists(dir)) {
				string[] files = Directory.GetFiles(dir);
                // .DS_Store entries are skipped, and the first remaining file in GetFiles order is
                // returned.
                if (files.Any(x => !x.Contains(".DS_Store")))
                {
                    fi = new FileInfo(files.First(x => !x.Contains(".DS_Store")));
                }
            }
            return fi;
		}

		private FileInfo MoveFile(Type entityType, int entityID, string filePathToMove, bool forCache)
		{
			//only 1 file per entity per directory - file name effectively doesn't matter
            string dir = this.GetEntityDirectory(entityType, entityID, forCache);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

			// The source file name is kept, and an earlier file of another name in the same
			// directory is not removed.
			string newPath = Path.Combine(dir, Path.GetFileName(filePathToMove));
			File.Copy(filePathToMove, newPath, true);

			return new FileInfo(newPath);
		}

		private string GetEntityDirectory(Type entityType, int entityID, bool forCache)
		{
			string dir;
			// Only these two entity types have directories; any other type throws.
			if (entityType == typeof(FileAttachment))
				dir = "FA-" + entityID;
			else if (entityType == typeof(EquipmentAttachment))
                dir = "EA-" + entityID;
			else
                throw new NotImplementedException(string.Format("{0} is not a valid cache type", entityType.FullName));

            // the full path of the directory
            string dirToUse = forCache ? this.CacheDirectory : this.UnSyncDirectory;
            return Path.Combine(dirToUse, dir);
		}

	}
}
