/*
 * Checks the SQL text and parameter values that SqlSelectBuilder produces for a joined, filtered,
 * ordered and paged select.
 */
using System.Linq;
using Mellatra.Core.Sql;
using Xunit;

namespace Mellatra.Tests.Core
{
	[Collection("Core")]
	public class SqlSelectBuilderTests
	{
		public SqlSelectBuilderTests(CoreFixture core)
		{
		}

		[Fact]
		public void SelectJoinsFiltersAndPagesWithNumberedParameters()
		{
			var sql = SqlSelectBuilder.Create("WorkOrderTr w")
				.Select("w.WorkOrderID AS ID", "p.PropertyName")
				.Join("INNER JOIN Properties p ON p.PropertyID = w.PropertyID")
				.Eq("w.EmployeeID_Assigned", 1001)
				.IsNull("w.DateRejected")
				.Gt("w.Status", Mellatra.Employees.Api.Models.WorkOrderStatus.Open)
				.OrderBy("w.SortID")
				.Paginate(10, 3);

			// Parameters are numbered by their condition's position: IsNull is second and adds no
			// parameter, so @p2 is skipped and Gt gets @p3. Paginate(10, 3) gives LIMIT 20,10,
			// since page 3 of size 10 skips (3 - 1) * 10 = 20 rows.
			Assert.Equal("SELECT w.WorkOrderID AS ID,p.PropertyName FROM WorkOrderTr w INNER JOIN Properties p ON p.PropertyID = w.PropertyID"
				+ " WHERE w.EmployeeID_Assigned = @p1 AND w.DateRejected IS NULL AND w.Status > @p3 ORDER BY w.SortID LIMIT 20,10;", sql.ToString());
			// Only the two bound conditions carry values, and the enum is expected as its int
			// value.
			Assert.Equal(new object[] { 1001, (int)Mellatra.Employees.Api.Models.WorkOrderStatus.Open }, sql.Parameters.Select(p => p.Value).ToArray());
		}
	}
}
