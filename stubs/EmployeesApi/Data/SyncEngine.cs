// Stands in for the remote Employees API server: the hash protocol of the data sync routes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mellatra.Stubs.EmployeesApi.Data
{
	/// <summary>One row a user may see: the entity id, its version, and the payload sent for it.</summary>
	public class SyncRow
	{
		public SyncRow(int id, long version, object item)
		{
			ID = id;
			Version = version;
			Item = item;
		}

		public int ID { get; }
		public long Version { get; }
		public object Item { get; }
	}

	public class SyncDiff<T>
	{
		public string Hash { get; set; }
		public List<T> Creates { get; } = new List<T>();
		public List<T> Updates { get; } = new List<T>();
		public List<int> Deletes { get; } = new List<int>();
	}

	/// <summary>
	/// A hash names a stored snapshot {id -> version} of what one user was sent for one route. A pull diffs the
	/// rows the user sees now against the snapshot of the hash sent: new ids are Creates, changed versions are
	/// Updates, vanished ids are Deletes. An unknown or empty hash means an empty snapshot (everything is a Create).
	/// When nothing changed the same hash comes back, so the client's stored hash stays valid.
	/// Several rows may share one id (employees: one row per property); they travel together.
	/// </summary>
	public class SyncEngine
	{
		private const int KEEP_PER_CURSOR = 16;

		private readonly Dictionary<string, Dictionary<int, long>> snapshots = new Dictionary<string, Dictionary<int, long>>();
		private readonly Dictionary<string, Queue<string>> issued = new Dictionary<string, Queue<string>>();
		private long next;

		public SyncDiff<T> Diff<T>(string route, int employeeID, string hash, IEnumerable<SyncRow> visible)
		{
			Dictionary<int, long> before = null;
			if (!string.IsNullOrEmpty(hash))
				snapshots.TryGetValue(hash, out before);
			before = before ?? new Dictionary<int, long>();

			var now = new Dictionary<int, long>();
			var rows = new Dictionary<int, List<object>>();
			foreach (SyncRow row in visible)
			{
				now[row.ID] = Math.Max(row.Version, now.TryGetValue(row.ID, out long v) ? v : 0);
				if (!rows.TryGetValue(row.ID, out List<object> list))
					rows[row.ID] = list = new List<object>();
				list.Add(row.Item);
			}

			var diff = new SyncDiff<T>();
			foreach (KeyValuePair<int, long> pair in now.OrderBy(x => x.Key))
			{
				if (!before.TryGetValue(pair.Key, out long old))
					diff.Creates.AddRange(rows[pair.Key].Cast<T>());
				else if (old != pair.Value)
					diff.Updates.AddRange(rows[pair.Key].Cast<T>());
			}
			diff.Deletes.AddRange(before.Keys.Where(x => !now.ContainsKey(x)).OrderBy(x => x));

			bool changed = diff.Creates.Count > 0 || diff.Updates.Count > 0 || diff.Deletes.Count > 0;
			if (!changed && !string.IsNullOrEmpty(hash) && snapshots.ContainsKey(hash))
			{
				diff.Hash = hash;
				return diff;
			}

			string cursor = route.ToLowerInvariant() + "/" + employeeID;
			diff.Hash = $"{employeeID}-{route.ToLowerInvariant().Replace('/', '.')}-{++next}";
			snapshots[diff.Hash] = now;

			if (!issued.TryGetValue(cursor, out Queue<string> queue))
				issued[cursor] = queue = new Queue<string>();
			queue.Enqueue(diff.Hash);
			while (queue.Count > KEEP_PER_CURSOR)
				snapshots.Remove(queue.Dequeue());

			return diff;
		}
	}
}
