// Stand-in for Mono.Android (Xamarin.Android): Android.Net (Uri, connectivity, query parsing).
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Net
{
	/// <summary>A URI kept as text: scheme, authority, path, query and fragment are parsed from it.</summary>
	public class Uri : Java.Lang.Object, IParcelable
	{
		private readonly string text;

		private Uri(string text)
		{
			this.text = text ?? string.Empty;
			var rest = this.text;
			int hash = rest.IndexOf('#');
			if (hash >= 0) { Fragment = System.Uri.UnescapeDataString(rest.Substring(hash + 1)); rest = rest.Substring(0, hash); }
			int colon = rest.IndexOf(':');
			int slash = rest.IndexOf('/');
			if (colon > 0 && (slash < 0 || colon < slash))
			{
				Scheme = rest.Substring(0, colon);
				rest = rest.Substring(colon + 1);
			}
			// Kept encoded, where Android's SchemeSpecificPart is decoded.
			SchemeSpecificPart = rest;
			int q = rest.IndexOf('?');
			// Query stays encoded, where Android's Query is decoded; an opaque URI such as
			// mailto:a?b gets a query here but null in Android.
			if (q >= 0) { Query = rest.Substring(q + 1); rest = rest.Substring(0, q); }
			if (rest.StartsWith("//"))
			{
				rest = rest.Substring(2);
				int end = rest.IndexOf('/');
				Authority = end < 0 ? rest : rest.Substring(0, end);
				rest = end < 0 ? string.Empty : rest.Substring(end);
			}
			// An opaque URI such as mailto:a@b gets its text after the colon as Path, where
			// Android gives null.
			Path = System.Uri.UnescapeDataString(rest);
		}

		public static Uri Parse(string uriString) => new Uri(uriString);

		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

		public static Uri FromParts(string scheme, string ssp, string fragment) =>
			new Uri(scheme + ":" + System.Uri.EscapeDataString(ssp ?? string.Empty) + (fragment != null ? "#" + System.Uri.EscapeDataString(fragment) : string.Empty));

		public string Scheme { get; }
		public string SchemeSpecificPart { get; }
		public string Authority { get; }
		public string Path { get; }
		public string Query { get; }
		public string Fragment { get; }


		public override string ToString() => text;

		public override bool Equals(object obj) => obj is Uri u && u.text == text;

		public override int GetHashCode() => text.GetHashCode();
	}

	/// <summary>Reads parameters from a URL's query (and fragment).</summary>
	public class UrlQuerySanitizer : Java.Lang.Object
	{
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public bool AllowUnregisteredParamaters { get; set; }

		/// <summary>
		/// AllowUnregisteredParamaters is not read and values are not sanitized, so every parameter
		/// is kept as decoded; Android drops unregistered parameters unless that flag is set.
		/// </summary>
		public void ParseUrl(string url)
		{
			values = new Dictionary<string, string>();
			if (url == null)
				return;
			int q = url.IndexOf('?');
			int h = url.IndexOf('#');
			if (q >= 0)
				foreach (var kv in ParseQuery(url.Substring(q + 1, (h > q ? h : url.Length) - q - 1)))
					values[kv.Key] = kv.Value;
			if (h >= 0)
				foreach (var kv in ParseQuery(url.Substring(h + 1)))
					if (!values.ContainsKey(kv.Key))
						values[kv.Key] = kv.Value;
		}

		public string GetValue(string parameter) => values.TryGetValue(parameter, out var v) ? v : null;


		internal static Dictionary<string, string> ParseQuery(string query)
		{
			var result = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(query))
				return result;
			foreach (var pair in query.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				var key = System.Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				var value = eq < 0 ? string.Empty : System.Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				if (!result.ContainsKey(key))
					result[key] = value;
			}
			return result;
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(bool connected)
		{
			IsConnected = connected;
		}

		public bool IsConnected { get; }


	}

	/// <summary>Reports the host's network state (<see cref="StandInHost.NetworkConnected"/>).</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		internal static ConnectivityManager Instance { get; } = new ConnectivityManager();

		/// <summary>The active network, or null when the phone is offline.</summary>
		public NetworkInfo ActiveNetworkInfo => StandInHost.NetworkConnected ? new NetworkInfo(true) : null;
	}
}
