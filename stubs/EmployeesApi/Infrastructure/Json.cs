// Stands in for the remote Employees API server: the JSON conventions of its two API generations.
using System;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	/// <summary>v1 writes dates as yyyy-MM-ddTHH:mm:ss and leaves nulls out; v2 uses the Newtonsoft defaults.</summary>
	public static class Json
	{
		public static readonly JsonSerializerSettings V1 = new JsonSerializerSettings
		{
			Formatting = Formatting.None,
			NullValueHandling = NullValueHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			Converters = new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } }
		};

		public static readonly JsonSerializerSettings V2 = new JsonSerializerSettings
		{
			Formatting = Formatting.None,
			MissingMemberHandling = MissingMemberHandling.Ignore
		};

		public static readonly JsonSerializerSettings Read = new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include
		};

		public static IResult Result(object value, bool v2)
		{
			string text = JsonConvert.SerializeObject(value, v2 ? V2 : V1);
			return Results.Content(text, "application/json", Encoding.UTF8);
		}

		public static T Parse<T>(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return default(T);
			return JsonConvert.DeserializeObject<T>(text, Read);
		}

		/// <summary>Copies an object through JSON, as the type given (drops members of subclasses).</summary>
		public static T Copy<T>(T value)
		{
			if (value == null)
				return default(T);
			return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, V2), V2);
		}
	}
}
