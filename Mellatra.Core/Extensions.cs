using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client.v2Models;
using DayOfWeek = System.DayOfWeek;
using ApiModels = Mellatra.Employees.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using ISettingsProvider = Mellatra.Core.Infrastructure.ISettingsProvider;

namespace Mellatra.Core
{
    /// <summary>
    /// A collection of unrelated ext
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Waits for a Threading.Tasks.Task to complete up to timeout length of time
        /// </summary>
        /// <param name="task"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool WaitOrTimeout(this Task task, int timeout)
        {
            // Returns false when the task has not finished within timeout milliseconds. The task
            // itself is left running. A faulted task makes Wait throw an AggregateException, and
            // -1 waits without limit.
            bool ret = true;
            var cts = new CancellationTokenSource();
            if (!task.Wait(timeout))
            {
                ret = false;
                cts.Cancel();
            }
            return ret;
        }

        /// <summary>
        /// Blocking wait that can return a value
        /// </summary>
        public static T WaitResult<T>(this Task<T> task)
        {
            // Blocks the calling thread. A fault surfaces as an AggregateException rather than the
            // original exception.
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Returns true if string is null or empty
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsEmpty(this string s)
        {
            var ret = (s == null || !s.Any());
            return ret;
        }

        /// <summary>
        /// Returns true if IEnumerable is null or empty
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="en"></param>
        /// <returns></returns>
        public static bool IsEmpty<T>(this IEnumerable<T> en)
        {
            // ToList runs the whole sequence, so a lazy query is fully evaluated just to test for
            // emptiness.
            return (en == null || !en.ToList().Any());
        }
        /// <summary>
        /// Simple lambda based enumerable Foreach, IT's called Each
        /// share and enjoy.
        /// Calls ToList() on the en
        /// </summary>
        public static void Each<T>(this IEnumerable<T> en, Action<T> action)
        {
            // A null sequence is a no-op. A lazy sequence is enumerated twice: once by IsEmpty and
            // once by ToList.
            if (!en.IsEmpty())
                en.ToList().ForEach(action);
        }

        /// <summary>
        /// Converts Employees Api Model to Core or device, engine specific SaveResult
        /// </summary>
        public static SaveResult ToCoreResult(this ApiModels.SaveResult r, object entity = null)
        {
            var nr = new SaveResult(entity);
            // Each treats a null Errors as empty. A null r still throws.
            r.Errors.Each(x => nr.AddInvalid(x.Key, x.Value ));
            return nr;
        }

        /// <summary>
        /// Converts Employees Api Model to Core or device, engine specific SaveResult.
        /// v2Models
        /// </summary>
        public static SaveResult ToCoreResult(this Mellatra.Employees.Api.Client.v2Models.SaveResult r,
            object entity = null)
        {
            var nr = new SaveResult(entity);
            if (r.Errors != null)
                {
                    if (r.Errors.Any())
                    r.Errors.Each(x => nr.AddInvalid(x.Property ?? "", x.ErrorMessage ));
                }
            return nr;
        }

        /// <summary>
        /// Will examine event args to see if data is incoming and of a work order type
        /// </summary>
        private static bool IsWoTrIncoming(this DataSyncEventArgs args)
        {
            return args.Direction == DataSyncDirection.Incoming && args.ObjectType == typeof(ApiModels.WorkOrderTr);
        }

        /// <summary>
        /// Will examine event args to see if data is incoming and of a work order pm type
        /// </summary>
        public static bool IsWoPmIncoming(this DataSyncEventArgs args)
        {
            return args.Direction == DataSyncDirection.Incoming && args.ObjectType == typeof(ApiModels.WorkOrderPm);
        }

        /// <summary>
        /// Will examine event args to see if data is incoming and of a work order type
        /// </summary>
        public static bool IsWoIncoming(this DataSyncEventArgs args)
        {
            return args.Direction == DataSyncDirection.Incoming && (
                args.ObjectType == typeof(ApiModels.WorkOrderTr) || 
                args.ObjectType == typeof(ApiModels.WorkOrderPm) ||
                args.ObjectType == typeof(Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels.InspectionSM));
        }

        /// <summary>
        /// Will convert a DataSyncResult to a DataSyncEventArgs for Incomming results
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="result"></param>
        /// <returns></returns>
        public static DataSyncEventArgs ToIncomingEventArgs<T>(this ApiModels.DataSyncResult<T> result)
        {
            var ret = new DataSyncEventArgs
                {
                    ObjectType = typeof (T),
                    Direction = DataSyncDirection.Incoming
                };
            // With a null result only ObjectType and Direction are set. Otherwise each count
            // always equals the length of its array, and null parts become empty arrays.
            if (result != null)
            {
                ret.ObjectsCreated = result.Creates == null? new object[] {}: result.Creates.Cast<object>().ToArray();
                ret.ObjectsUpdated = result.Updates == null? new object[] {}: result.Updates.Cast<object>().ToArray();
                ret.DeletedIds = result.Deletes == null? new int[] {}: result.Deletes.ToArray();
                ret.Creates = ret.ObjectsCreated.Length;
                ret.Updates = ret.ObjectsUpdated.Length;
                ret.Deletes = ret.DeletedIds.Length;
            }
            return ret;
        }

        /// <summary>
        /// Converts a query object to string (e.g. maxresult=10&page=1)
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string QueryToString(this Query query)
        {
            var sb = new StringBuilder();

            // maxresult is always appended, so the builder is never empty and "?" is always
            // prepended. For example, 10 results on page 1 give "?&maxresult=10&page=1".
            sb.AppendFormat("&maxresult={0}", query.MaxResults);
            sb.AppendFormat("&page={0}", query.Page);
            if (query.StartRowIndex.HasValue)
                sb.AppendFormat("&startrowindex={0}", query.StartRowIndex);
            if (query.Sorts.Length > 0)
            {
                // Each sort repeats the key: sorts {"a","b"} gives "&sorts=a&sorts=b".
                var s = "&sorts=" + string.Join("&sorts=", query.Sorts);
                sb.Append(s);
            }

            if (sb.Length > 0)
                sb.Insert(0, "?");

            return sb.ToString();
        }

        /// <summary>
        /// A failed delete is logged as a warning and swallowed. FileInfo.Delete does not throw
        /// when the file is already missing.
        /// </summary>
        internal static void TryDelete(this FileInfo file)
        {
            try
            {
                file.Delete();
            }
            catch (Exception x)
            {
                Log.Warning(x, "Could not delete {0}", file.Name);
            }
        }


        /// <summary>
        /// Renders a value as SQL literal text, and null as unquoted NULL.
        /// </summary>
        internal static string ToRawSql(object obj)
        {
            string ret = "NULL";

            if (obj != null)
            {
                if (obj is string)
                {
                    // Single quotes are doubled and Environment.NewLine becomes a space, so "it's"
                    // gives 'it''s'.
                    var objStr = obj.ToString()
                        .Replace("'", "''")
                        .Replace(Environment.NewLine, " ");
                    ret = String.Format("'{0}'", objStr);
                }
                else if (obj is DateTime)
                {
                    // Fractional seconds and DateTimeKind are dropped from the literal.
                    ret = String.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-dd HH:mm:ss}'", obj);
                }
                else
                {
                    // Invariant culture keeps 1.5 as "1.5" in every locale.
                    ret = Convert.ToString(obj, CultureInfo.InvariantCulture);
                }
            }

            return ret;
        }

        /// <summary>
        /// Used to submit UInt32 value to native control, which I have to do because of MvxColor incompatibilities.
        /// </summary>
        public static uint UInt32ColorFromHexString(this string value)
        {
            // NumberStyles.HexNumber does not accept a "0x" prefix, so the prefix is stripped
            // first.
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(2);
            }
            else if (value.StartsWith("#", StringComparison.Ordinal))
            {
                value = value.Substring(1);
            }

            // Only RRGGBB or AARRGGBB lengths pass. "#FF8800" parses to 0x00FF8800, with alpha 0.
            // Non-hex digits make uint.Parse throw FormatException.
            if (value.Length != 6 && value.Length != 8)
            {
                throw new FormatException("hex string " + value + " has invalid length");
            }

            return uint.Parse(value, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Get an object from ISettingsProvider. Objects are serialized using JsonConvert - Json.NET.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T GetObject<T>(this ISettingsProvider settings, string key) where T : class
        {
            var jsonStr = settings.GetValue(key, null);
            // A missing key gives null.
            if (jsonStr == null)
                return default(T);
            return JsonConvert.DeserializeObject<T>(jsonStr);
        }

        public static void SetObject(this ISettingsProvider settings, string key, object value)
        {
            // Null is rejected rather than stored.
            if (value == null)
                throw new ArgumentNullException("value");
            var jsonStr = JsonConvert.SerializeObject(value, Formatting.None);
            settings.SetValue(key, jsonStr);
        }

        public static void SetValue(this ISettingsProvider settings, string key, DateTime dateTime)
        {
            // Written with the current culture's DateTime format, so reading it back depends on
            // the same culture.
            settings.SetValue(key, dateTime.ToString());
        }

        public static int GetInt(this ISettingsProvider settings, string key, int defaultValue = default )
        {
            int ret = defaultValue;
            if (settings.HasKey(key) )
            {
                var v = settings.GetValue(key,null);
                if( v != null )
                    int.TryParse( v, out ret);
            }
            return ret;
        }

        public static void UpdateSetting(this IDbConnection conn, string key, string value)
        {
            var dbp = AppGlobal.DatabaseProvider;

            // UPDATE changes only an existing Settings row. A key with no row is still set in
            // memory below.
            DataHelper.ExecuteNonQuery(conn, "UPDATE Settings SET Value = @Value WHERE SettingKey = @Key", new[]
            {
                dbp.CreateParameter("@Key", key),
                dbp.CreateParameter("@Value", value)
            });
            //Force update of in memory value 
            AppGlobal.SettingsProvider.SetValue(key, value);
        }

        /// <summary>
        /// Calcualte the datetime of the start of the week.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="startOfWeek"></param>
        /// <returns></returns>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Adding 7 keeps the difference non-negative before the modulo. Wednesday with a
            // Monday start gives (7 + 2) % 7 = 2 days back. Sunday gives (7 - 1) % 7 = 6.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            // .Date drops the time of day.
            return dt.AddDays(-1 * diff).Date;
        }
    }
}
