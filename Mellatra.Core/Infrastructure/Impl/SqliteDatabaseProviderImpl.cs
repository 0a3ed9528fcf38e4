/*
 * Keeps app data in one SQLite file in Constants.DatabaseDirectory. Create leaves an existing
 * current file alone. Otherwise, if the most recently accessed .db3 file has a name in the
 * accepted range, Create runs the embedded migration scripts on it and renames it to the current
 * name. Failing both, Create makes a new file and runs the embedded schema script.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mono.Data.Sqlite;
using Serilog;

namespace Mellatra.Core.Infrastructure.Impl
{
	internal class SqliteDatabaseProviderImpl : IDatabaseProvider
	{
		protected ILogger _log;

		/// <summary>
		/// Created on first use and then reused; it tags every entry with ClazzName
		/// "SqliteDatabaseProvider".
		/// </summary>
		protected ILogger Log
		{
			get
			{
				if (_log == null)
				{
					_log = Serilog.Log.ForContext("ClazzName", "SqliteDatabaseProvider", false);
				}
				return _log;
			}
		}

		/// <summary>
		/// If an old file is found but no scripts match, migration only logs an error, so Create
		/// ends with no current database file.
		/// </summary>
		public void Create()
		{
			if (File.Exists(DatabaseFilePath))
				return;

			if (OldDatabaseFilePath != null)
			{
				MigrateOldDatabase();
				return;
			}

			CreateNewDatabase();
		}

		void CreateNewDatabase()
		{
			Log.Information("Creating New Database");
			SqliteConnection.CreateFile(DatabaseFilePath);
			var script = ReadDatabaseSqlScript();

			using (var conn = this.GetConnection())
			{
				DataHelper.ExecuteNonQuery(conn, script);
			}
		}

		void MigrateOldDatabase()
		{
			Log.Information("Migrating " + Path.GetFileName(OldDatabaseFilePath) + " to latest");
			var scripts = GetDatabaseMigrationScriptsForUpgrade();
			if (scripts == null || scripts.Length == 0)
			{
				Log.Error("No migration scripts found suitable for upgrade");
				return;
			}
			// Opened directly on the old path, because GetConnection always points at the current
			// file name.
			using (var conn = new SqliteConnection("Data Source=" + OldDatabaseFilePath))
			{
				conn.Open();
				foreach (var script in scripts)
				{
					Log.Information("Executing migration script " + script + "...");
					var sqlStmts = ReadDatabaseMigrationSqlScript(script);
					DataHelper.ExecuteNonQuery(conn, sqlStmts);
				}
				conn.Close();
			}

			var oldFile = new FileInfo(OldDatabaseFilePath);
			oldFile.MoveTo(DatabaseFilePath);
			// Clearing the cache makes the next read rescan the directory. The renamed file
			// "AA_2.6.7.db3" fails the strict upper bound there, so no second migration starts.
			oldDbFilePath = null;

			Log.Information("Migration complete");
		}

		public void Drop()
		{
			if (!File.Exists(DatabaseFilePath))
				return;

			Log.Information("Database deleted");
			File.Delete(DatabaseFilePath);
		}

		/// <summary>
		/// The name of the current database file
		/// </summary>
		/// <value>The name of the database file.</value>
		string DatabaseFilePath
		{
			get
			{
				// Resolved once and cached; the first read also creates the database directory if
				// it is missing.
				if (dbFilePath == null)
				{
					if (!Directory.Exists(Constants.DatabaseDirectory))
						Directory.CreateDirectory(Constants.DatabaseDirectory);

					dbFilePath = Path.Combine(Constants.DatabaseDirectory, "AA_2.6.7.db3");
				}
				
				return dbFilePath;
			}
		}

		string dbFilePath;

		/// <summary>
		/// The name of any existing database file that would need to be migrated to the latest version
		/// </summary>
		string OldDatabaseFilePath
		{
			get
			{
				// A null result is not cached, so the directory is rescanned on every read until
				// an old file is found.
				if (oldDbFilePath == null)
				{
					if (!Directory.Exists(Constants.DatabaseDirectory))
						return null;

					var dbFileList = Directory
						.GetFiles(Constants.DatabaseDirectory, "*.db3", SearchOption.TopDirectoryOnly)
						.OrderByDescending(x => new FileInfo(x).LastAccessTime).ToList();

					if (dbFileList.Count > 0)
					{
						var latestDbFile = new FileInfo(dbFileList.First());
						var cutOffVersion = "AA_2.6.0.db3";
						// Names are compared as ordinal text with case ignored. "AA_2.6.3.db3"
						// falls between AA_2.6.0.db3 (inclusive) and AA_2.6.7.db3 (exclusive), so
						// it is migrated. "AA_2.5.9.db3" sorts below the lower bound and is left
						// alone.
						if (string.Compare(latestDbFile.Name, cutOffVersion, StringComparison.OrdinalIgnoreCase) >= 0 && string.Compare(latestDbFile.Name, "AA_2.6.7.db3", StringComparison.OrdinalIgnoreCase) < 0)
						{
							Log.Debug("Found old DB File " + latestDbFile.Name + " that needs to be migrated to AA_2.6.7.db3");
							oldDbFilePath = Path.Combine(Constants.DatabaseDirectory, latestDbFile.Name);
						}
					}
				}
				
				return oldDbFilePath;
			}
		}

		string oldDbFilePath;

		/// <summary>
		/// Each call returns a new connection that the caller owns and must dispose; with autoOpen
		/// false it comes back closed.
		/// </summary>
		public IDbConnection GetConnection(bool autoOpen = true)
		{
			var conn = new SqliteConnection("Data Source=" + DatabaseFilePath);
			if (autoOpen) conn.Open();
			return conn;
		}

		public IDbDataParameter CreateParameter(string name, object value)
		{
			return new SqliteParameter(name, value);
		}

		static string ReadDatabaseSqlScript()
		{
			string str = string.Empty;
			var assembly = Assembly.GetExecutingAssembly();
			// If the resource is missing, the stream is null and the StreamReader constructor
			// throws ArgumentNullException.
			using (var stream = assembly.GetManifestResourceStream(@"Mellatra.Core.Database.sql"))
			{
				using (var reader = new StreamReader(stream))
				{
					str = reader.ReadToEnd();
				}
			}

			return str;
		}

		static string ReadDatabaseMigrationSqlScript(string fileName)
		{
			const string migrationFolderUrl = @"Mellatra.Core.DbMigration";
			string str = string.Empty;
			var assembly = Assembly.GetExecutingAssembly();
			using (var stream = assembly.GetManifestResourceStream(migrationFolderUrl + "." + fileName))
			{
				using (var reader = new StreamReader(stream))
				{
					str = reader.ReadToEnd();
				}
			}

			return str;
		}

		static string[] GetAllDatabaseMigrationScripts()
		{
			var assembly = Assembly.GetExecutingAssembly();
			// The folder prefix and its dot are stripped and the names sorted, so
			// "Mellatra.Core.DbMigration.AA_2.6.5.sql" becomes "AA_2.6.5.sql".
			const string folderName = @"Mellatra.Core.DbMigration";
			//scripts are sequenced
			return assembly.GetManifestResourceNames().Where(r => r.StartsWith(folderName) && r.EndsWith(".sql")).Select(r => r.Substring(folderName.Length + 1)).OrderBy(r => r).ToArray();
		}

		string[] GetDatabaseMigrationScriptsForUpgrade()
		{
			if (OldDatabaseFilePath == null)
			{
				Log.Error("Can't find migration scripts: old db doesn't exist");
				return null;
			}

			var oldDbName = Path.GetFileNameWithoutExtension(OldDatabaseFilePath);

			// Keeps scripts named after the old file's name, up to and including the current one.
			// With old file "AA_2.6.3", "AA_2.6.3.sql" is skipped, "AA_2.6.5.sql" and
			// "AA_2.6.7.sql" run, and "AA_2.6.8.sql" is skipped.
			var scripts = GetAllDatabaseMigrationScripts()
				.Where(s => string.Compare(Path.GetFileNameWithoutExtension(s), oldDbName, StringComparison.OrdinalIgnoreCase) > 0
				            && string.Compare(Path.GetFileNameWithoutExtension(s), Path.GetFileNameWithoutExtension(DatabaseFilePath), StringComparison.OrdinalIgnoreCase) <= 0).ToArray();
			Log.Information("Found " + scripts.Length + " migration scripts for upgrade");
			return scripts;
		}
	}
}
