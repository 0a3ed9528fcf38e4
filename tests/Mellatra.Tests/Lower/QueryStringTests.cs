/*
 * Checks that ToQueryString on a work-order query puts the paging options first, then the assigned
 * filters in a fixed order.
 */
using Mellatra.Employees.Api.Client.Models;
using Mellatra.Employees.Api.Models;
using Xunit;

namespace Mellatra.Tests.Lower
{
	public class QueryStringTests
	{
		[Fact]
		public void WorkOrderSearchSendsPagingThenOnlyTheFiltersThatAreSet()
		{
			var query = new WoTrQuery
			{
				Skip = 20,
				Top = 10,
				InlineCount = InlineCountType.AllPages,
				OrderBy = new[] { "DateScheduled DESC", "DisplayID" },
				PropertyID = 3,
				BuildingID = 4,
				TenantName = "Acme & Sons",
				IncludeClosed = true
			};

			// The expected string joins the orderby entries with commas and leaves their spaces
			// unescaped, while the tenant name's spaces and ampersand are percent-encoded.
			Assert.Equal("?$skip=20&$top=10&$inlinecount=allpages&$orderby=DateScheduled DESC,DisplayID&propertyid=3"
				+ "&buildingid=4&tenantname=Acme%20%26%20Sons&includeclosed=true", query.ToQueryString());
		}
	}
}
