// Stand-in for Mono.Android (Xamarin.Android): the app's resource ids and resource files, read from the app assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content.Res
{
	/// <summary>
	/// Maps resource ids to names by reflection on the app's generated Resource class (and on Android.Resource),
	/// and reads layouts and values (colors, strings, dimens) from the app assembly's embedded resources.
	/// </summary>
	internal static class ResourceTable
	{
		private static readonly object gate = new object();
		private static Assembly loadedFor;
		private static Dictionary<int, (string Kind, string Name)> names;
		private static Dictionary<(string Kind, string Name), int> ids;
		private static Dictionary<(string Kind, string Name), string> values;

		private static void Ensure()
		{
			var app = StandInHost.AppAssembly;
			lock (gate)
			{
				if (names != null && loadedFor == app)
					return;
				names = new Dictionary<int, (string, string)>();
				ids = new Dictionary<(string, string), int>();
				values = new Dictionary<(string, string), string>(new KindNameComparer());
				AddResourceClass(typeof(Android.Resource), true);
				// The framework string Ok gets the fixed text OK in this stub, whatever the
				// locale. On Android this system string is localized.
				values[("string", "Ok")] = "OK";
				if (app != null)
				{
					foreach (var type in SafeTypes(app).Where(t => t.Name == "Resource" && t.IsClass && t.DeclaringType == null))
						AddResourceClass(type, false);
					LoadValues(app);
				}
				loadedFor = app;
			}
		}

		private static IEnumerable<Type> SafeTypes(Assembly assembly)
		{
			try { return assembly.GetTypes(); }
			catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
		}

		private static void AddResourceClass(Type resource, bool framework)
		{
			foreach (var nested in resource.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
			{
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					if (field.FieldType != typeof(int))
						continue;
					int value = (int)field.GetValue(null);
					var kind = nested.Name;
					if (nested.Name == "Styleable")
						continue;
					if (!names.ContainsKey(value))
						names[value] = (kind, field.Name);
					if (!framework || !ids.ContainsKey((kind, field.Name)))
						ids[(kind, field.Name)] = value;
				}
			}
		}

		private static readonly string[] valueKinds = { "color", "string", "dimen", "integer", "bool", "style" };

		private static void LoadValues(Assembly app)
		{
			foreach (var resourceName in app.GetManifestResourceNames())
			{
				var lower = resourceName.ToLowerInvariant();
				if (!lower.Contains(".resources.values.") || !lower.EndsWith(".xml"))
					continue;
				using (var stream = app.GetManifestResourceStream(resourceName))
				{
					XDocument doc;
					try { doc = XDocument.Load(stream); }
					catch (Exception ex) { StandInHost.Warn("Unreadable values file " + resourceName + ": " + ex.Message); continue; }
					foreach (var element in doc.Root.Elements())
					{
						var kind = element.Name.LocalName;
						var name = (string)element.Attribute("name");
						if (name == null || !valueKinds.Contains(kind))
							continue;
						values[(kind, name)] = kind == "style" ? name : element.Value.Trim();
					}
				}
			}
		}

		/// <summary>Kind (Layout, Id, Color, ...) and field name of a resource id, or null.</summary>
		public static (string Kind, string Name)? Lookup(int id)
		{
			Ensure();
			lock (gate)
				return names.TryGetValue(id, out var n) ? n : ((string, string)?)null;
		}

		public static string NameOf(int id) => Lookup(id)?.Name;

		public static int IdOf(string kind, string name)
		{
			Ensure();
			lock (gate)
			{
				foreach (var k in new[] { kind, Capitalize(kind) })
					if (ids.TryGetValue((k, name), out var id))
						return id;
				if (kind == "dimen" && ids.TryGetValue(("Dimension", name), out var d))
					return d;
				if (kind == "attr" && ids.TryGetValue(("Attribute", name), out var a))
					return a;
				return 0;
			}
		}

		private static string Capitalize(string s) => string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

		/// <summary>The text of a values entry (kind: color, string, dimen, integer, bool), references followed.</summary>
		public static string Value(string kind, string name)
		{
			Ensure();
			for (int depth = 0; depth < 8; depth++)
			{
				string text;
				lock (gate)
					if (!values.TryGetValue((kind, name), out text))
						return null;
				if (text.StartsWith("@") && text.Contains('/'))
				{
					var (refKind, refName) = SplitReference(text);
					if (refKind == kind && !text.StartsWith("@android:"))
					{
						name = refName;
						continue;
					}
				}
				return text;
			}
			return null;
		}

		/// <summary>Splits "@kind/name" (or "@+id/name", "@android:kind/name") into kind and name.</summary>
		public static (string Kind, string Name) SplitReference(string reference)
		{
			var s = reference.TrimStart('@', '+', '?');
			if (s.StartsWith("android:"))
				s = s.Substring("android:".Length);
			var slash = s.IndexOf('/');
			return slash < 0 ? (string.Empty, s) : (s.Substring(0, slash), s.Substring(slash + 1));
		}

		/// <summary>The text of a value stored under a resource id, e.g. a Resource.Color id.</summary>
		public static string ValueOf(int id)
		{
			var entry = Lookup(id);
			if (entry == null)
				return null;
			var kind = entry.Value.Kind switch { "Color" => "color", "String" => "string", "Dimension" => "dimen", "Integer" => "integer", "Boolean" => "bool", _ => entry.Value.Kind.ToLowerInvariant() };
			return Value(kind, entry.Value.Name);
		}

		/// <summary>The embedded layout file for a Resource.Layout id, as XML.</summary>
		public static XDocument Layout(int layoutId)
		{
			var name = NameOf(layoutId);
			var app = StandInHost.AppAssembly;
			if (name == null || app == null)
				return null;
			foreach (var resourceName in app.GetManifestResourceNames())
			{
				var lower = resourceName.ToLowerInvariant();
				var wanted = (".resources.layout." + name).ToLowerInvariant();
				if (lower.EndsWith(wanted + ".axml") || lower.EndsWith(wanted + ".xml"))
				{
					using (var stream = app.GetManifestResourceStream(resourceName))
						return XDocument.Load(stream, LoadOptions.SetLineInfo);
				}
			}
			return null;
		}

		/// <summary>Adds an id the inflater made up for a name the Resource class lacks.</summary>
		public static void RegisterGenerated(string kind, string name, int id)
		{
			Ensure();
			lock (gate)
			{
				names[id] = (kind, name);
				ids[(kind, name)] = id;
			}
		}

		public static void Reset()
		{
			lock (gate)
			{
				names = null;
				loadedFor = null;
			}
		}

		private sealed class KindNameComparer : IEqualityComparer<(string Kind, string Name)>
		{
			public bool Equals((string Kind, string Name) x, (string Kind, string Name) y) =>
				x.Kind == y.Kind && string.Equals(Normalize(x.Name), Normalize(y.Name), StringComparison.Ordinal);

			public int GetHashCode((string Kind, string Name) obj) => (obj.Kind, Normalize(obj.Name)).GetHashCode();

			// Resource fields turn '.' in names into '_' (Theme.Splash -> Theme_Splash).
			private static string Normalize(string name) => name?.Replace('.', '_');
		}

		/// <summary>Parses "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" into ARGB.</summary>
		public static int? ParseColor(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			if (text.StartsWith("@"))
			{
				var (kind, name) = SplitReference(text);
				if (text.StartsWith("@android:"))
					return Android.Graphics.Color.Named(name)?.ToArgb();
				return kind == "color" ? ParseColor(Value("color", name)) : null;
			}
			if (!text.StartsWith("#"))
				return Android.Graphics.Color.Named(text)?.ToArgb();
			var hex = text.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			if (hex.Length == 6)
				hex = "FF" + hex;
			if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
				return null;
			return unchecked((int)argb);
		}

		/// <summary>Converts "12dp", "14sp", "3px", "@dimen/x" into pixels.</summary>
		public static float? ParseDimension(string text, Android.Util.DisplayMetrics metrics)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			if (text.StartsWith("@"))
			{
				var (_, name) = SplitReference(text);
				return ParseDimension(Value("dimen", name), metrics);
			}
			string[] units = { "dip", "dp", "sp", "px", "pt", "mm", "in" };
			foreach (var unit in units)
			{
				if (!text.EndsWith(unit))
					continue;
				if (!float.TryParse(text.Substring(0, text.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
					return null;
				return unit switch
				{
					"dip" or "dp" => n * metrics.Density,
					"sp" => n * metrics.ScaledDensity,
					"pt" => n * metrics.Xdpi / 72f,
					"mm" => n * metrics.Xdpi / 25.4f,
					"in" => n * metrics.Xdpi,
					_ => n,
				};
			}
			// In this stub a bare number without a unit is taken as pixels. Android's resource
			// compiler rejects a dimension resource that has no unit.
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var plain) ? plain : (float?)null;
		}
	}
}
