/*
 * Builds a search query string by starting from the base Query's string and appending one
 * '&name=value' pair for each filter that is set. Numeric ids count as set only when positive, and
 * text filters only when not null, empty or whitespace; text values are URI-escaped before they
 * are appended.
 */
using System;
using System.Text;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.Models
{
    public class WoTrQuery : Query
    {
		public string PropertyName { get; set; }

		public string BuildingName { get; set; }

		public int BuildingID { get; set; }

		public string ContactName { get; set; }

		public int ContactID { get; set; }

		public string TenantName { get; set; }

		public int TenantID { get; set; }

		public int AreaID { get; set; }

		public string Floor { get; set; }

		public string Suite { get; set; }

		public int RequestTypeID { get; set; }

		public string RequestTypeDescription { get; set; }

		public bool IncludeClosed { get; set; }

		public string UtcOffset { get; set; }

		public override string ToQueryString()
		{
			// Pairs appear in the order of the checks below, e.g. BuildingID 12 and Floor "2 A"
			// give the base string followed by "&buildingid=12&floor=2%20A".
			var nvc = new StringBuilder(base.ToQueryString());

			if (this.BuildingID > 0)
				nvc.AppendFormat("&buildingid={0}", this.BuildingID);

			if (this.AreaID > 0)
				nvc.AppendFormat("&areaid={0}", this.AreaID);

			// Blank text is skipped rather than sent as an empty value, but non-blank text keeps
			// its surrounding spaces, escaped as %20.
			if (!string.IsNullOrWhiteSpace(this.PropertyName))
				nvc.AppendFormat("&propertyname={0}", System.Uri.EscapeDataString(this.PropertyName));

			if (!string.IsNullOrWhiteSpace(this.BuildingName))
				nvc.AppendFormat("&buildingname={0}", System.Uri.EscapeDataString(this.BuildingName));

			if (!string.IsNullOrWhiteSpace(this.Floor))
				nvc.AppendFormat("&floor={0}", System.Uri.EscapeDataString(this.Floor));

			if (!string.IsNullOrWhiteSpace(this.Suite))
				nvc.AppendFormat("&suite={0}", System.Uri.EscapeDataString(this.Suite));

			if (ContactID > 0)
				nvc.AppendFormat("&contactid={0}", this.ContactID);

			if (TenantID > 0)
				nvc.AppendFormat("&tenantid={0}", this.TenantID);

			if (!string.IsNullOrWhiteSpace(this.ContactName))
				nvc.AppendFormat("&contactname={0}", System.Uri.EscapeDataString(this.ContactName));

			if (!string.IsNullOrWhiteSpace(this.TenantName))
				nvc.AppendFormat("&tenantname={0}", System.Uri.EscapeDataString(this.TenantName));

			if (this.RequestTypeID > 0)
				nvc.AppendFormat("&requesttypeid={0}", this.RequestTypeID);

			if (!string.IsNullOrWhiteSpace(this.RequestTypeDescription))
				nvc.AppendFormat("&requesttypedescription={0}", System.Uri.EscapeDataString(this.RequestTypeDescription));

			// Only true emits the flag, so false and an unset value give the same string.
			if (this.IncludeClosed)
				nvc.AppendFormat("&includeclosed=true");

			return nvc.ToString();
		}
    }
}
