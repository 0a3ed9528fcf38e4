using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.Sql
{
    public static class DataHelper
    {
        private const IsolationLevel ReadIsolationLevel = IsolationLevel.ReadCommitted;
        public static bool DebugSql { get; set; }
        public static bool DebugParameters { get; set; }

        public static int Execute(this SqlInsertBuilder builder)
        {
            return AppGlobal.DatabaseProvider.ExecuteNonQuery(builder.ToString(), builder.GetSqlParameters().ToArray());
        }

        public static int Execute(this SqlInsertBuilder builder, IDbConnection connection)
        {
            return connection.ExecuteNonQuery(builder.ToString(), builder.GetSqlParameters().ToArray());
        }

        public static int Execute(this SqlUpdateBuilder builder, bool assertOneOrMoreUpdates = false)
        {
            var updateCount = AppGlobal.DatabaseProvider.ExecuteNonQuery(builder.ToString(), builder.GetSqlParameters().ToArray());
            if (assertOneOrMoreUpdates && updateCount == 0)
                throw new ArgumentException("No updates occurred");
            return updateCount;
        }

        public static int Execute(this SqlUpdateBuilder builder, IDbConnection connection, bool assertOneOrMoreUpdates = false)
        {
            var updateCount = connection.ExecuteNonQuery(builder.ToString(), builder.GetSqlParameters().ToArray());
            if (assertOneOrMoreUpdates && updateCount == 0)
                throw new ArgumentException("No updates occurred");
            return updateCount;
        }

        public static IEnumerable<T> GetList<T>(this SqlSelectBuilder builder) where T : class, new()
        {
            return AppGlobal.DatabaseProvider.GetList<T>(builder.ToString(), builder.Parameters.ToArray());
        }

        public static Task<T> GetObjectAsync<T>(this SqlSelectBuilder builder) where T : class, new()
        {
            return AppGlobal.DatabaseProvider.GetObjectAsync<T>(builder.ToString(), builder.Parameters.ToArray());
        }

        public static Task<IEnumerable<T>> GetListAsync<T>(this SqlSelectBuilder builder) where T : class, new()
        {
            return AppGlobal.DatabaseProvider.GetListAsync<T>(builder.ToString(), builder.Parameters.ToArray());
        }

        public static IDataReader ExecuteReader(this SqlSelectBuilder builder)
        {
            return AppGlobal.DatabaseProvider.ExecuteReader(builder.ToString(), builder.Parameters.ToArray());
        }

        public static IDbCommand AddParameter(this IDbCommand command, string key, object value)
        {
            return command.AddParameter(AppGlobal.DatabaseProvider.CreateParameter(key, value));
        }

        public static IDbCommand AddParameter(this IDbCommand command, IDbDataParameter parameter)
        {
            command.Parameters.Add(parameter);
            return command;
        }

        public static IDataReader ExecuteReader(this IDbConnection connection, string sql, params IDbDataParameter[] parms)
        {
            LogSql("ExecuteReader", sql, parms);
            using (var cmd = CreateCommand(connection, sql, parms))
            {
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
        }

        public static int ExecuteCount(this IDbConnection connection, string sql, params IDbDataParameter[] parms)
        {
            LogSql("ExecuteCount", sql, parms);
            var count = connection.ExecuteScalar(sql, parms);
            return (count == DBNull.Value) ? 0 : Convert.ToInt32(count);
        }

        public static object ExecuteScalar(this IDbConnection connection, string sql, params IDbDataParameter[] parms)
        {
            object retObj = null;
            LogSql("ExecuteScalar", sql, parms);
            using (var cmd = CreateCommand(connection, sql, parms))
            {
                retObj = cmd.ExecuteScalar();
            }
            return retObj;

        }

        public static int ExecuteNonQuery(this IDbConnection connection, string sql, params IDbDataParameter[] parms)
        {
            int rowsAffected = 0;
            LogSql("ExecuteNonQuery", sql, parms);
            using (var cmd = CreateCommand(connection, sql, parms))
            {
                rowsAffected = cmd.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        public static IDbCommand CreateCommand(this IDbConnection connection, string sql, params IDbDataParameter[] parms)
        {
            IDbCommand cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            parms.ToList().ForEach(x => cmd.Parameters.Add(x));

            return cmd;
        }

        public static void UnitOfWork(this IDatabaseProvider db, Action<IDbConnection> unitAction, IsolationLevel isoLevel = IsolationLevel.ReadCommitted)
        {
            AppDebug.PerfProfile("UnitOfWork", () =>
            {
                using (var conn = db.GetConnection(true))
                using (var trans = conn.BeginTransaction(isoLevel))
                {
                    unitAction(conn);
                    trans.Commit();
                }
            });
        }

        public static IEnumerable<T> GetList<T>(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms) where T : class, new()
        {
            return AppDebug.PerfProfile<IEnumerable<T>>("GetList: " + sql, () =>
            {
                using (var conn = db.GetConnection(true))
                using (var trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                using (var reader = conn.ExecuteReader(sql, parms))
                {
                    return Reflector.ToList<T>(reader);
                }
            });
        }

        public static T GetObject<T>(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms) where T : class, new()
        {
            return AppDebug.PerfProfile<T>("GetObject: " + sql, () =>
            {
                using (var conn = db.GetConnection(true))
                using (var trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                using (var reader = conn.ExecuteReader(sql, parms))
                {
                    return Reflector.ToObject<T>(reader);
                }
            });
        }

        public static int ExecuteCount(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            return AppDebug.PerfProfile<int>("ExecuteCount: " + sql, () =>
            {
                using (var conn = db.GetConnection(true))
                using (var trans = conn.BeginTransaction(ReadIsolationLevel))
                {
                    return conn.ExecuteCount(sql, parms);
                }
            });
        }

        public static object ExecuteScalar(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            return AppDebug.PerfProfile<object>("ExecuteScalar: " + sql, () =>
            {
                using (var conn = db.GetConnection(true))
                using (var trans = conn.BeginTransaction(ReadIsolationLevel))
                {
                    return conn.ExecuteScalar(sql, parms);
                }
            });
        }

        public static int ExecuteNonQuery(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            return AppDebug.PerfProfile<int>("ExecuteNonQuery: " + sql, () =>
            {
                using (var conn = db.GetConnection(true))
                using (var trans = conn.BeginTransaction(ReadIsolationLevel))
                {
                    var count = conn.ExecuteNonQuery(sql, parms);
                    trans.Commit();
                    return count;
                }
            });
        }

        public static IDataReader ExecuteReader(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            var conn = db.GetConnection(true);
            return conn.ExecuteReader(sql, parms);
        }

        public static Task<IEnumerable<T>> GetListAsync<T>(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms) where T : class, new()
        {
            return Task<IEnumerable<T>>.Factory.StartNew(() => GetList<T>(db, sql, parms));
        }

        public static Task<T> GetObjectAsync<T>(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms) where T : class, new()
        {
            return Task<T>.Factory.StartNew(() => GetObject<T>(db, sql, parms));
        }

        public static Task UnitOfWorkAsync(this IDatabaseProvider db, Action<IDbConnection> unitAction, IsolationLevel isoLevel = IsolationLevel.ReadCommitted)
        {
            return Task.Factory.StartNew(() => UnitOfWork(db, unitAction, isoLevel));
        }

        public static Task<int> ExecuteCountAsync(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            return Task<int>.Factory.StartNew(() => ExecuteCount(db, sql, parms));
        }

        public static Task<object> ExecuteScalarAsync(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            return Task<object>.Factory.StartNew(() => ExecuteScalar(db, sql, parms));
        }

        public static Task<int> ExecuteNonQueryAsync(this IDatabaseProvider db, string sql, params IDbDataParameter[] parms)
        {
            return Task<int>.Factory.StartNew(() => ExecuteNonQuery(db, sql, parms));
        }

        /// <summary>
        /// Writes verbose log of method being called, sql command of that method, and any parameters
        /// that are attached to that command.
        /// </summary>
        private static void LogSql(string method, string sql, params IDbDataParameter[] parms)
        {
            bool write = true;

#if DEBUG
            if (write)
            {
                Log.Verbose("Called result: {0}", method);
                if (DebugSql)
                    Log.Verbose("{0}", sql);

                if (DebugParameters)
                    LogSqlParameters(parms);
            }
#endif
        }

        /// <summary>
        /// Writes parameters passed into method to verbose log
        /// </summary>
        /// <param name="parms">IDbDataParameter array</param>
        private static void LogSqlParameters(params IDbDataParameter[] parms)
        {
            if (parms != null && parms.Length > 0)
            {
                foreach (IDbDataParameter parm in parms)
                    Log.Verbose("Parameter: {0} - Value: {1}", parm.ParameterName, parm.Value);
            }
        }
    }
}
