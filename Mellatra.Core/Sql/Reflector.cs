/*
 * Maps the rows of a data reader onto new objects. ToList and ToObject advance the reader and
 * build a column-to-property table with MapColumns from the first row they read. They then pass
 * each row to Fill, which converts every value with ConvertValue. The table is built once per
 * call, so every row of a result set uses the same mapping. Columns with no matching property are
 * ignored, and properties with no matching column keep whatever the object's constructor gave
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Mellatra.Core.Sql
{
    /// <summary>
    /// Maps the rows of a data reader to objects: each column goes to the writable property of the same name (case-insensitive).
    /// </summary>
    public static class Reflector
    {
        /// <summary>
        /// The mapping is built only once the first Read succeeds, so an empty result returns an
        /// empty list without touching the column metadata.
        /// </summary>
        public static IEnumerable<T> ToList<T>(IDataReader reader) where T : class, new()
        {
            var list = new List<T>();
            PropertyInfo[] columns = null;
            while (reader.Read())
            {
                if (columns == null)
                    columns = MapColumns(typeof(T), reader);
                list.Add(Fill(new T(), reader, columns));
            }
            return list;
        }

        /// <summary>
        /// Reads at most one row and leaves any later rows unread; returns null when the reader has
        /// no row at all.
        /// </summary>
        public static T ToObject<T>(IDataReader reader) where T : class, new()
        {
            if (!reader.Read())
                return null;
            return Fill(new T(), reader, MapColumns(typeof(T), reader));
        }

        private static PropertyInfo[] MapColumns(Type type, IDataReader reader)
        {
            // Only public instance properties with a public setter and no index parameters
            // qualify. Names that differ only in case are grouped first, and the first of each
            // group wins, so ToDictionary never throws on duplicate keys.
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            // A slot stays null for a column with no matching property, and Fill skips it. Two
            // columns with the same name map to the same property, so the later column's value is
            // the one kept.
            var columns = new PropertyInfo[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo property;
                properties.TryGetValue(reader.GetName(i), out property);
                columns[i] = property;
            }
            return columns;
        }

        private static T Fill<T>(T obj, IDataReader reader, PropertyInfo[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                var property = columns[i];
                if (property == null)
                    continue;
                // DBNull is turned into a plain null before any conversion.
                var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                if (value == null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null)
                    continue; // a NULL column leaves the object's own default (e.g. -1 for "no work order")
                property.SetValue(obj, ConvertValue(value, property.PropertyType));
            }
            return obj;
        }

        private static object ConvertValue(object value, Type type)
        {
            // Nullable types are converted to their underlying type, e.g. int? converts as int;
            // any other type is its own target.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return target.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value))
                return value;
            // Strings are parsed by member name ignoring case, so "open" matches Open. Numbers go
            // through Int64, e.g. a byte 2 becomes the member with value 2.
            if (target.IsEnum)
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            // "1" is true and "0" is false; other text goes to bool.Parse, so "True" gives true
            // and "yes" throws FormatException.
            if (target == typeof(bool) && value is string)
                return ((string)value) == "1" || (((string)value) != "0" && bool.Parse((string)value));
            if (target == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (target == typeof(DateTimeOffset))
                return value is DateTime ? new DateTimeOffset((DateTime)value) : DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
            // A non-string value is taken as a tick count, e.g. 600000000 becomes one minute.
            if (target == typeof(TimeSpan))
                return value is string ? TimeSpan.Parse((string)value, CultureInfo.InvariantCulture) : TimeSpan.FromTicks(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (target == typeof(Guid))
                return new Guid(value.ToString());
            // Everything else goes through Convert.ChangeType with the invariant culture, e.g. a
            // long 5 into an int property. A value it cannot convert throws, and that aborts the
            // whole ToList or ToObject call.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
