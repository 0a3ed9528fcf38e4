// Stand-in for Mono.Android (Xamarin.Android): shared preferences, kept as JSON files under the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Android.Runtime;

namespace Android.Content
{
	public interface ISharedPreferences : IJavaObject
	{
		bool Contains(string key);
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
		void Apply();
	}

	/// <summary>One preferences file: shared_prefs/NAME.json under the data folder, values kept with their type.</summary>
	internal sealed class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences
	{
		private static readonly Dictionary<string, SharedPreferencesFile> open = new Dictionary<string, SharedPreferencesFile>();
		private readonly object gate = new object();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly string path;

		private SharedPreferencesFile(string path)
		{
			this.path = path;
			Load();
		}

		public static ISharedPreferences Open(string name)
		{
			var path = Path.Combine(StandInHost.DataDir, "shared_prefs", name + ".json");
			lock (open)
			{
				if (!open.TryGetValue(path, out var file))
					open[path] = file = new SharedPreferencesFile(path);
				return file;
			}
		}

		public static void Forget()
		{
			lock (open)
				open.Clear();
		}

		private void Load()
		{
			if (!File.Exists(path))
				return;
			var entries = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) ?? new Dictionary<string, string[]>();
			foreach (var kv in entries)
			{
				var type = kv.Value[0];
				var text = kv.Value[1];
				object value = type switch
				{
					"int" => int.Parse(text, CultureInfo.InvariantCulture),
					"long" => long.Parse(text, CultureInfo.InvariantCulture),
					"float" => float.Parse(text, CultureInfo.InvariantCulture),
					"boolean" => bool.Parse(text),
					_ => text,
				};
				values[kv.Key] = value;
			}
		}

		private void Save()
		{
			var entries = new Dictionary<string, string[]>();
			foreach (var kv in values)
			{
				var type = kv.Value switch { int _ => "int", long _ => "long", float _ => "float", bool _ => "boolean", _ => "string" };
				entries[kv.Key] = new[] { type, Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
		}

		public bool Contains(string key)
		{
			lock (gate) return values.ContainsKey(key);
		}

		private T Get<T>(string key, T defValue)
		{
			lock (gate)
			{
				if (!values.TryGetValue(key, out var v) || v == null)
					return defValue;
				// A stored value of another type is converted where Convert.ChangeType can convert
				// it, and otherwise the default is returned; Android's getters throw
				// ClassCastException on a type mismatch instead. For example, "42" stored as a
				// string gives 42 from GetInt here.
				if (v is T t)
					return t;
				try { return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture); }
				catch (Exception) { return defValue; }
			}
		}

		public string GetString(string key, string defValue) => Get(key, defValue);
		public int GetInt(string key, int defValue) => Get(key, defValue);
		public long GetLong(string key, long defValue) => Get(key, defValue);
		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

		public ISharedPreferencesEditor Edit() => new Editor(this);

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferencesFile file;
			private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			private readonly HashSet<string> removals = new HashSet<string>();

			public Editor(SharedPreferencesFile file)
			{
				this.file = file;
			}

			private ISharedPreferencesEditor Put(string key, object value)
			{
				if (value == null)
					return Remove(key);
				changes[key] = value;
				removals.Remove(key);
				return this;
			}

			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
			public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
			public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

			public ISharedPreferencesEditor Remove(string key)
			{
				removals.Add(key);
				changes.Remove(key);
				return this;
			}

			/// <summary>
			/// Writes the whole file before returning and always gives true; a failed write throws
			/// from Save, where Android's commit returns false.
			/// </summary>
			public bool Commit()
			{
				lock (file.gate)
				{
					foreach (var key in removals)
						file.values.Remove(key);
					foreach (var kv in changes)
						file.values[kv.Key] = kv.Value;
					file.Save();
				}
				changes.Clear();
				removals.Clear();
				return true;
			}

			/// <summary>
			/// This is the same synchronous write as Commit; Android's apply updates memory at once
			/// and writes the file in the background.
			/// </summary>
			public void Apply() => Commit();
		}
	}
}
