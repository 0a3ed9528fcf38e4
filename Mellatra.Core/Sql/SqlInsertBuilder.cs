/*
 * Builds a parameterized SQL INSERT from column entries and produces the parameter objects that go
 * with it. Each column holds either a bound value, named "@p" plus a one-based position, or a raw
 * SQL expression written inline in parentheses with no parameter. ToString and GetSqlParameters
 * both enumerate the same dictionary, so call them only after every Add and AddStatement.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.Sql
{
    public class SqlInsertBuilder
    {
        /// <summary>
        /// Keyed by column name, so adding the same column twice makes Dictionary.Add throw.
        /// </summary>
        readonly IDictionary<string, InsertValue> values;

        public string Table { get; set; }

        public SqlInsertBuilder(string table)
        {
            this.Table = table;
            this.values = new Dictionary<string, InsertValue>();
        }

        public static SqlInsertBuilder Create(string table)
        {
            return new SqlInsertBuilder(table);
        }

        public SqlInsertBuilder AddStatement(string columnName, string statement)
        {
            this.values.Add(columnName, new InsertValue
                {
                    ParameterName = null,
                    ColumnName = columnName,
                    Value = statement,
                    IsStatement = true
                });
            return this;
        }

        public SqlInsertBuilder Add(string columnName, object value)
        {
            // The position counts statements too: after AddStatement("B", "NOW()") a following
            // Add("A", 1) gets @p2, not @p1.
            int parameterKeyIndex = this.values.Count + 1;
            this.values.Add(columnName, new InsertValue { IsStatement = false, ColumnName = columnName, ParameterName = "@p" + parameterKeyIndex, Value = value });
            return this;
        }

        public IEnumerable<IDbDataParameter> GetSqlParameters()
        {
            // Statements are skipped because they have no parameter; new parameter objects are
            // created through the global provider each time the sequence is enumerated.
            return this.values.Where(x => !x.Value.IsStatement).Select(x => AppGlobal.DatabaseProvider.CreateParameter(x.Value.ParameterName, x.Value.Value));
        }

        private string GetValue(InsertValue value, bool generateRawSql)
        {
            // Raw mode writes the value as a SQL literal through ToRawSql instead of the parameter
            // name.
            return generateRawSql ? Mellatra.Core.Extensions.ToRawSql(value.Value) : value.ParameterName;
        }

        public override string ToString()
        {
            return this.ToString(false);
        }

        public string ToString(bool generateRawSql)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("INSERT INTO {0} (", Table)
              .Append(string.Join(",", this.values.Keys.ToArray()))
              .Append(") VALUES (");

            // Enumerates the same dictionary as the column list above, so each value lines up with
            // its column.
            foreach (var value in this.values.Values)
            {
                if (value.IsStatement)
                {
                    sb.AppendFormat("({0}),", value.Value);
                }
                else
                {
                    sb.AppendFormat("{0},", GetValue(value, generateRawSql));
                }
            }
            //Remove extra ','
            sb.Length--;
            sb.Append(")");

            return sb.ToString();
        }
    }

    /// <summary>
    /// One column entry; ParameterName is null when IsStatement is true.
    /// </summary>
    internal sealed class InsertValue
    {
        public string ColumnName { get; set; }
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public bool IsStatement { get; set; }
    }
}
