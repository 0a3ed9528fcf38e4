/*
 * Fluent clause methods of the select builder. Each appends its arguments, in order, to the
 * builder's column, join, where or parameter lists, then returns the same builder so calls can be
 * chained.
 */
using System.Data;

namespace Mellatra.Core.Sql
{
    public partial class SqlSelectBuilder
    {
        public SqlSelectBuilder Select(params string[] columns)
        {
            foreach (var column in columns)
            {
                SelectColumns.Add(column);
            }
            return this;
        }

        public SqlSelectBuilder Join(params string[] joinClauses)
        {
            foreach (var join in joinClauses)
            {
                Joins.Add(join);
            }
            return this;
        }

        /// <summary>
        /// A clause and the parameters its placeholders use are added in one call, so they stay
        /// together.
        /// </summary>
        public SqlSelectBuilder Where(string clause, params IDbDataParameter[] parameters)
        {
            WhereClauses.Add(clause);
            foreach (var parameter in parameters)
            {
                Parameters.Add(parameter);
            }
            return this;
        }
    }
}
