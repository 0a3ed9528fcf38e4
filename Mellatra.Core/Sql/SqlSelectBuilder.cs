/*
 * Collects the parts of a SELECT statement in mutable lists and flags, then joins them into one
 * SQL string in ToString. The fluent methods return the same builder, so calls can be chained.
 * Each comparison helper adds a where clause that names a generated parameter and adds the
 * matching value to Parameters, which the caller must pass along with the text. WhereValue keeps
 * WhereClauses and Parameters in step. Pagination adds a LIMIT offset,count clause only when
 * MaxResults is positive.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.Sql
{
    public partial class SqlSelectBuilder
    {
        private const string ASC = "asc";
        private const string DESC = "desc";

        //SELECT DISTINCT.
        public bool Distinct { get; set; }
        //Pagination.
        public int Page { get; set; }
        public int MaxResults { get; set; }
        //From.
        public string FromTable { get; set; }

        // Parameters
        public IList<IDbDataParameter> Parameters { get; set; }
        //Select.
        public IList<string> SelectColumns { get; set; }
        //Where.
        public IList<string> WhereClauses { get; set; }
        //Order.
        public IList<string> Orders { get; set; }
        //Joins.
        public IList<string> Joins { get; set; }

        public SqlSelectBuilder()
        {
            // Page starts at 1, so ToString computes an offset of 0 until Paginate changes it.
            Page = 1;
            Parameters = new List<IDbDataParameter>();
            SelectColumns = new List<string>(5);
            WhereClauses = new List<string>(5);
            Orders = new List<string>(3);
            Joins = new List<string>(5);
        }

        public static SqlSelectBuilder Create(string table)
        {
            return new SqlSelectBuilder { FromTable = table };
        }

        public SqlSelectBuilder Paginate(int maxResults, int page)
        {
            // Pages below 1 are clamped, so page 0 becomes 1 and gives offset 0. maxResults is
            // stored as given, and zero or a negative value leaves out the LIMIT clause.
            if (page < 1) page = 1;
            Page = page;
            MaxResults = maxResults;
            return this;
        }

        public SqlSelectBuilder OrderBy(string column)
        {
            Orders.Add(column);
            return this;
        }

        public SqlSelectBuilder OrderBy(string column, bool descending)
        {
            var direction = descending ? DESC : ASC;
            // Produces text such as "name desc". The one-argument overload adds the column
            // unchanged, which leaves the direction to the database default.
            Orders.Add(string.Format("{0} {1}", column, direction));
            return this;
        }

        public SqlSelectBuilder Table(string table)
        {
            FromTable = table;
            return this;
        }

        public SqlSelectBuilder Eq(string column, object value)
        {
            return WhereValue(column, "=", value);
        }

        public SqlSelectBuilder NotEq(string column, object value)
        {
            return WhereValue(column, "!=", value);
        }

        public SqlSelectBuilder Gt(string column, object value)
        {
            return WhereValue(column, ">", value);
        }

        public SqlSelectBuilder Ge(string column, object value)
        {
            return WhereValue(column, ">=", value);
        }

        public SqlSelectBuilder Lt(string column, object value)
        {
            return WhereValue(column, "<", value);
        }

        public SqlSelectBuilder Le(string column, object value)
        {
            return WhereValue(column, "<=", value);
        }

        public SqlSelectBuilder Contains(string column, string value)
        {
            // The % wildcards go into the parameter value rather than the SQL text, so the clause
            // stays "column LIKE @pN".
            return WhereValue(column, "LIKE", "%" + value + "%");
        }

        public SqlSelectBuilder StartsWith(string column, string value)
        {
            return WhereValue(column, "LIKE", value + "%");
        }

        public SqlSelectBuilder EndsWith(string column, string value)
        {
            return WhereValue(column, "LIKE", "%" + value);
        }

        public SqlSelectBuilder IsNull(string column)
        {
            Where(string.Format("{0} IS NULL", column));
            return this;
        }

        public SqlSelectBuilder IsNotNull(string column)
        {
            Where(string.Format("{0} IS NOT NULL", column));
            return this;
        }

        public SqlSelectBuilder LikeOrInName(string column, string paramName, string value)
        {
            // Parameter names are paramName with 0 and 1 appended, so "n" gives @n0 and @n1. The
            // first pattern matches text that begins with value followed by a space. The second
            // matches value that appears after a space.
            var param0 = string.Format("@{0}0", paramName);
            var param1 = string.Format("@{0}1", paramName);
            this.Where(string.Format("({0} LIKE {1} OR {0} LIKE {2})", column, param0, param1));
            this.Parameters.Add(AppGlobal.DatabaseProvider.CreateParameter(param0, value + " %"));
            this.Parameters.Add(AppGlobal.DatabaseProvider.CreateParameter(param1, "% " + value + "%"));
            return this;
        }

        private SqlSelectBuilder WhereValue(string column, string symbol, object value)
        {
            // The key number comes from the clause count before this clause is added. With two
            // clauses already present, the new key is @p3.
            var key = string.Format("@p{0}", WhereClauses.Count + 1);
            var clause = string.Format("{0} {1} {2}", column, symbol, key);
            WhereClauses.Add(clause);

            // Enum values are cast to int before they become a parameter. A null value skips this
            // check and is passed on as null.
            if (value != null && value.GetType().IsEnum)
            {
                value = (int)value;
            }
            
            Parameters.Add(AppGlobal.DatabaseProvider.CreateParameter(key, value));
            return this;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            if (Distinct)
            {
                sb.Append(" DISTINCT ");
            }

            // With no selected columns the query uses *. Otherwise the columns are joined with
            // commas and no spaces.
            string selectParameters = (SelectColumns.IsEmpty()) ? "*" : string.Join(",", SelectColumns.ToArray());

            sb.AppendFormat(" {0} FROM {1}", selectParameters, FromTable);

            if (Joins.Any())
            {
                string joins = string.Join(" ", Joins.ToArray());
                sb.AppendFormat(" {0}", joins);
            }

            if (!WhereClauses.IsEmpty())
            {
                // Every where clause is combined with AND. Alternatives must sit inside a single
                // clause, as LikeOrInName does with its parenthesised OR.
                string wheres = string.Join(" AND ", WhereClauses.ToArray());
                sb.AppendFormat(" WHERE {0}", wheres);
            }

            if (!Orders.IsEmpty())
            {
                string orders = string.Join(",", Orders);
                sb.AppendFormat(" ORDER BY {0}", orders);
            }

            if (MaxResults > 0)
            {
                int start = 0;
                if (Page > 1)
                {
                    // The offset is (Page - 1) * MaxResults. For example, Page 3 with MaxResults
                    // 20 gives LIMIT 40,20.
                    start = (Page - 1) * MaxResults;
                }
                sb.AppendFormat(" LIMIT {0},{1}", start, MaxResults);
            }

            sb.Append(";");

            return sb.ToString();
        }



    }
}
