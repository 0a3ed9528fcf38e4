/*
 * Builds an SQL UPDATE from SET assignments and equality WHERE conditions, kept in one list in
 * call order. Every entry gets a zero-based "@p" name from its position in that list, and
 * GetSqlParameters yields one parameter per entry in the same order, so the names match those used
 * by ToString. Where conditions are joined with AND; with no WhereEq call, no WHERE clause is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.Sql
{
    public class SqlUpdateBuilder
    {
        readonly IList<UpdateValue> values;
        public string Table { get; set; }

        public SqlUpdateBuilder(string table)
        {
            this.Table = table;
            this.values = new List<UpdateValue>();
        }

        public static SqlUpdateBuilder Create(string table)
        {
            return new SqlUpdateBuilder(table);
        }

        public SqlUpdateBuilder Set(string columName, object value)
        {
            // Zero-based, unlike the insert builder: Set("A", 1).WhereEq("Id", 5) uses @p0 and
            // @p1.
            string parameterName = string.Format("@p{0}", this.values.Count);
            values.Add(new UpdateValue { ParameterName = parameterName, ColumnName = columName, Value = value });

            return this;
        }

        public SqlUpdateBuilder WhereEq(string columnName, object value)
        {
            string parameterName = string.Format("@p{0}", this.values.Count);
            values.Add(new UpdateValue
            {
                ParameterName = parameterName,
                ColumnName = columnName,
                Value = value,
                IsWhereParameter = true
            });
            return this;
        }

        /// <summary>
        /// Yields both SET and WHERE values, creating new parameter objects on each enumeration.
        /// </summary>
        public IEnumerable<IDbDataParameter> GetSqlParameters()
        {
            foreach (var value in this.values)
                yield return AppGlobal.DatabaseProvider.CreateParameter(value.ParameterName, value.Value);
        }

        private string GetValue(UpdateValue value, bool generateRawSql)
        {
            return generateRawSql ? Mellatra.Core.Extensions.ToRawSql(value.Value) : value.ParameterName;
        }

        public override string ToString()
        {
            return this.ToString(false);
        }

        public string ToString(bool generateRawSql)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("UPDATE {0} SET ", Table);

            // Writes only the assignments; at least one Set call is needed for the trim below to
            // remove a trailing comma.
            this.values.Where(x => !x.IsWhereParameter).Each(x => sb.AppendFormat("{0} = {1},", x.ColumnName, GetValue(x, generateRawSql)));
            sb.Length--;

            // A deferred query, enumerated by both Any and Each.
            var whereColumns = this.values.Where(x => x.IsWhereParameter);
            if (whereColumns.Any())
            {
                sb.Append(" WHERE ");
                whereColumns.Each(x => sb.AppendFormat("{0} = {1} AND ", x.ColumnName, GetValue(x, generateRawSql)));
                // Removes the trailing " AND " (five characters). Example result: "UPDATE T SET A
                // = @p0 WHERE Id = @p1".
                sb.Length = sb.Length - 5;
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// One entry; IsWhereParameter decides whether it renders in SET or in WHERE.
    /// </summary>
    internal sealed class UpdateValue
    {
        public string ParameterName { get; set; }
        public string ColumnName { get; set; }
        public object Value { get; set; }
        public bool IsWhereParameter { get; set; }
    }
}
