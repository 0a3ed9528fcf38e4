// Stands in for the remote Employees API server: lenient reading of the query strings the app sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	/// <summary>
	/// Query string keys, case-insensitive, repeatable, tolerant of "??" and "?&amp;" starts.
	/// Knows the paging keys of both client generations ($top/top/maxresult(s), $skip/skip/startrowindex, page,
	/// $orderby/orderby/sorts, $inlinecount/inlinecount).
	/// </summary>
	public class QueryArgs
	{
		private readonly Dictionary<string, List<string>> values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public QueryArgs(string rawQuery)
		{
			if (string.IsNullOrEmpty(rawQuery))
				return;

			foreach (string part in rawQuery.Split('&'))
			{
				string p = part.TrimStart('?');
				if (p.Length == 0)
					continue;

				int eq = p.IndexOf('=');
				string key = Decode(eq < 0 ? p : p.Substring(0, eq)).Trim();
				string value = eq < 0 ? string.Empty : Decode(p.Substring(eq + 1));
				if (key.Length == 0)
					continue;

				if (!values.TryGetValue(key, out List<string> list))
					values[key] = list = new List<string>();
				list.Add(value);
			}
		}

		private static readonly Regex Escaped = new Regex("%[0-9A-Fa-f]{2}");

		/// <summary>Values are escaped once by the query builders and again by the v1 client's EscapeUriString.</summary>
		private static string Decode(string s)
		{
			string once = WebUtility.UrlDecode(s);
			return Escaped.IsMatch(once) ? WebUtility.UrlDecode(once) : once;
		}

		public string Get(params string[] keys)
		{
			foreach (string key in keys)
			{
				if (values.TryGetValue(key, out List<string> list) && list.Count > 0)
					return list[list.Count - 1];
			}
			return null;
		}

		public IEnumerable<string> GetAll(params string[] keys)
		{
			foreach (string key in keys)
			{
				if (values.TryGetValue(key, out List<string> list))
				{
					foreach (string v in list)
						yield return v;
				}
			}
		}

		public int Int(params string[] keys)
		{
			return IntOrNull(keys) ?? 0;
		}

		public int? IntOrNull(params string[] keys)
		{
			string s = Get(keys);
			if (s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
				return i;
			return null;
		}

		public bool Bool(params string[] keys)
		{
			string s = Get(keys);
			return s != null && (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1");
		}

		public string Text(params string[] keys)
		{
			string s = Get(keys);
			return string.IsNullOrWhiteSpace(s) ? null : s.Trim();
		}

		public int PropertyID => Int("propertyid", "propertyId");

		public int Top
		{
			get
			{
				int top = Int("$top", "top", "maxresult", "maxresults");
				return top > 0 ? top : int.MaxValue;
			}
		}

		public int Skip
		{
			get
			{
				int? skip = IntOrNull("$skip", "skip", "startrowindex");
				if (skip.HasValue)
					return Math.Max(0, skip.Value);

				int page = Int("page");
				int top = Int("$top", "top", "maxresult", "maxresults");
				return page > 1 && top > 0 ? (page - 1) * top : 0;
			}
		}

		public IEnumerable<string> OrderBy
		{
			get
			{
				return GetAll("$orderby", "orderby", "sorts")
					.SelectMany(x => x.Split(','))
					.Select(x => x.Trim())
					.Where(x => x.Length > 0);
			}
		}

		/// <summary>Applies the order keys (property names, optional "desc"), then skip/top.</summary>
		public List<T> Page<T>(IEnumerable<T> source, out int total)
		{
			List<T> list = Sort(source).ToList();
			total = list.Count;
			return list.Skip(Skip).Take(Top).ToList();
		}

		public IEnumerable<T> Sort<T>(IEnumerable<T> source)
		{
			IOrderedEnumerable<T> ordered = null;
			foreach (string key in OrderBy)
			{
				string[] words = key.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				string name = words[0];
				if (name.Contains('.'))
					name = name.Substring(name.LastIndexOf('.') + 1);
				bool desc = words.Length > 1 && words[1].StartsWith("desc", StringComparison.OrdinalIgnoreCase);

				PropertyInfo prop = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (prop == null)
					continue;

				Func<T, object> sel = x => prop.GetValue(x);
				if (ordered == null)
					ordered = desc ? source.OrderByDescending(sel, Comparer<object>.Default) : source.OrderBy(sel, Comparer<object>.Default);
				else
					ordered = desc ? ordered.ThenByDescending(sel, Comparer<object>.Default) : ordered.ThenBy(sel, Comparer<object>.Default);
			}
			return ordered ?? source;
		}

		public static bool Like(string value, string filter)
		{
			if (string.IsNullOrWhiteSpace(filter))
				return true;
			return value != null && value.IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
