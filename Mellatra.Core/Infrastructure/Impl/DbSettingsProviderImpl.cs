/*
 * Keeps the Settings table as an in-memory dictionary. Initialize must run first, since it creates
 * and fills the dictionary. The getters and setters only touch memory until Flush rewrites the
 * table inside one transaction, first deleting every row and then inserting each entry.
 */
using Mellatra.Core.Sql;
using System.Collections.Generic;
using System.Data;

namespace Mellatra.Core.Infrastructure.Impl
{
	class DbSettingsProviderImpl : ISettingsProvider
	{
        private readonly IDatabaseProvider database;
		private IDictionary<string, string> values;

        public DbSettingsProviderImpl(IDatabaseProvider database)
        {
            this.database = database;
        }

		public void Initialize()
		{
			values = new Dictionary<string,string>();
            using (IDbConnection conn = database.GetConnection(true)) {
				// Duplicate keys in the table make Add throw.
				using (IDataReader reader = conn.ExecuteReader("SELECT SettingKey, Value FROM Settings ORDER BY SettingKey")) {
					while (reader.Read()) {
						string key = reader.GetString(0);
						string value = reader.GetString(1);
						values.Add(key, value);
					}
				}
			}
		}

        public void Flush()
        {
			using (IDbConnection conn = database.GetConnection(true))
			{
				using (IDbTransaction trans = conn.BeginTransaction()) {
					// The delete and the inserts share one transaction; an exception before Commit
					// disposes it uncommitted, so the old rows stay.
					conn.ExecuteNonQuery("DELETE FROM Settings");
					foreach (KeyValuePair<string,string> pair in values) {
                        conn.ExecuteNonQuery(INSERT_SQL
						  ,database.CreateParameter(KEY_PARAM, pair.Key)
						  ,database.CreateParameter(VALUE_PARAM, pair.Value)
						);
					}
					trans.Commit();
				}
			}
		}

		public void SetValue(string key, string value)
		{
			// Overwrites any existing value; nothing is saved until Flush.
			values[key] = value;
		}

		public string GetValue(string key, string defaultValue = null)
		{
			return values.ContainsKey(key) ? values[key] : defaultValue;
		}

        const string INSERT_SQL = "INSERT INTO Settings(SettingKey, Value) VALUES (@key, @value)";
		const string KEY_PARAM = "@key";
		const string VALUE_PARAM = "@value";

        public bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public void Remove(string key)
		{
			if (values.ContainsKey(key)) {
				values.Remove(key);
			}
		}

        public void Clear()
        {
            values.Clear();
        }
    }
}
