// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.Platform: objects to and from string dictionaries, and string parsing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore.ExtensionMethods;
using Cirrious.CrossCore.Platform;

namespace Cirrious.MvvmCross.Platform
{
	public static class MvxSimplePropertyDictionaryExtensionMethods
	{
		/// <summary>
		/// A string dictionary returns a copy of itself; any other object gives its public readable
		/// properties of simple types (strings, numbers, bools, enums, dates, Guids, their nullables).
		/// </summary>
		public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
		{
			var result = new Dictionary<string, string>();
			if (input == null)
				return result;
			var dictionary = input as IDictionary<string, string>;
			if (dictionary != null)
			{
				foreach (var pair in dictionary)
					result[pair.Key] = pair.Value;
				return result;
			}
			foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || property.GetIndexParameters().Length > 0)
					continue;
				if (!MvxStringToTypeParser.TypeSupported(property.PropertyType))
					continue;
				result[property.Name] = MvxStringToTypeParser.ToInvariantString(property.GetValue(input));
			}
			return result;
		}

		public static T Read<T>(this IDictionary<string, string> data) where T : new()
		{
			return (T)data.Read(typeof(T));
		}

		/// <summary>Builds the type with its parameterless constructor and sets each writable simple property found in the data.</summary>
		public static object Read(this IDictionary<string, string> data, Type type)
		{
			var result = Activator.CreateInstance(type);
			foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanWrite || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
					continue;
				if (!MvxStringToTypeParser.TypeSupported(property.PropertyType))
					continue;
				string raw;
				if (!TryGetValue(data, property.Name, out raw))
					continue;
				property.SetValue(result, MvxStringToTypeParser.ReadValue(raw, property.PropertyType, property.Name));
			}
			return result;
		}

		public static IEnumerable<object> CreateArgumentList(this IDictionary<string, string> data, IEnumerable<ParameterInfo> requiredParameters, string debugText)
		{
			var arguments = new List<object>();
			foreach (var parameter in requiredParameters)
			{
				string raw;
				if (data != null && TryGetValue(data, parameter.Name, out raw))
					arguments.Add(MvxStringToTypeParser.ReadValue(raw, parameter.ParameterType, parameter.Name));
				else
				{
					MvxTrace.Trace("{0}: no value for parameter {1}, using its default", debugText, parameter.Name);
					arguments.Add(parameter.HasDefaultValue ? parameter.DefaultValue : parameter.ParameterType.CreateDefault());
				}
			}
			return arguments;
		}

		private static bool TryGetValue(IDictionary<string, string> data, string key, out string value)
		{
			if (data.TryGetValue(key, out value))
				return true;
			// Unlike MvvmCross, which matches keys exactly, this also matches a key that differs
			// only in case.
			foreach (var pair in data)
			{
				if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
				{
					value = pair.Value;
					return true;
				}
			}
			value = null;
			return false;
		}
	}

	/// <summary>Reads strings into simple types (the types bundles and Init parameters can carry).</summary>
	public static class MvxStringToTypeParser
	{
		private static readonly Type[] SimpleTypes =
		{
			typeof(string), typeof(bool), typeof(char), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort),
			typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal),
			typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid)
		};

		public static bool TypeSupported(Type type)
		{
			var underlying = Nullable.GetUnderlyingType(type) ?? type;
			return underlying.GetTypeInfo().IsEnum || SimpleTypes.Contains(underlying);
		}

		public static string ToInvariantString(object value)
		{
			if (value == null)
				return null;
			if (value is DateTime)
				return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			if (value is DateTimeOffset)
				return ((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture);
			var formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		public static object ReadValue(string raw, Type targetType, string fieldOrParameterName)
		{
			var underlying = Nullable.GetUnderlyingType(targetType);
			if (underlying != null)
			{
				if (string.IsNullOrEmpty(raw))
					return null;
				targetType = underlying;
			}
			if (targetType == typeof(string))
				return raw;
			if (raw == null)
				return targetType.CreateDefault();
			var value = Parse(raw.Trim(), targetType);
			if (value == null)
			{
				MvxTrace.Warning("Could not read '{0}' as {1} for {2}; using the default", raw, targetType.Name, fieldOrParameterName);
				return targetType.CreateDefault();
			}
			return value;
		}

		private static object Parse(string raw, Type type)
		{
			var invariant = CultureInfo.InvariantCulture;
			if (type.GetTypeInfo().IsEnum)
			{
				try
				{
					return Enum.Parse(type, raw, true);
				}
				catch (ArgumentException)
				{
					return null;
				}
			}
			if (type == typeof(bool))
			{
				bool b;
				if (bool.TryParse(raw, out b))
					return b;
				return raw == "1" ? true : raw == "0" ? (object)false : null;
			}
			if (type == typeof(Guid))
			{
				Guid g;
				return Guid.TryParse(raw, out g) ? (object)g : null;
			}
			if (type == typeof(DateTime))
			{
				DateTime d;
				if (DateTime.TryParse(raw, invariant, DateTimeStyles.RoundtripKind, out d) || DateTime.TryParse(raw, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
					return d;
				return null;
			}
			if (type == typeof(DateTimeOffset))
			{
				DateTimeOffset d;
				if (DateTimeOffset.TryParse(raw, invariant, DateTimeStyles.None, out d) || DateTimeOffset.TryParse(raw, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
					return d;
				return null;
			}
			if (type == typeof(TimeSpan))
			{
				TimeSpan t;
				return TimeSpan.TryParse(raw, invariant, out t) ? (object)t : null;
			}
			if (type == typeof(char))
				return raw.Length == 1 ? (object)raw[0] : null;
			try
			{
				return Convert.ChangeType(raw, type, invariant);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
			{
				try
				{
					return Convert.ChangeType(raw, type, CultureInfo.CurrentCulture);
				}
				catch (Exception e2) when (e2 is FormatException || e2 is OverflowException || e2 is InvalidCastException)
				{
					return null;
				}
			}
		}
	}
}
