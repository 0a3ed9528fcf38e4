/*
 * Builds a query-string fragment from tenant filter values, each pair prefixed with '&' so it can
 * be appended to an existing query.
 */
using System.Text;

namespace Mellatra.Employees.Api.Client.Models
{
	public class TenantFilterArgs
	{
		public int PropertyId { get; set; }

		public int BuildingId { get; set; }

		public int AreaId { get; set; }

		public Module Module { get; set; }

		public string ToQueryString()
		{
			var query = new StringBuilder();

			// Zero or negative ids count as unset and are omitted, e.g. PropertyId 5 and
			// BuildingId 0 give "&propertyid=5".
			if (PropertyId > 0)
				query.AppendFormat("&propertyid={0}", this.PropertyId);

			if (BuildingId > 0)
				query.AppendFormat("&buildingid={0}", this.BuildingId);

			if (AreaId > 0)
				query.AppendFormat("&areaid={0}", this.AreaId);

			// The module is written by its enum name, e.g. "&module=PM".
			if (this.Module != Module.None)
				query.AppendFormat("&module={0}", this.Module);

			return query.ToString();
		}
	}
}
