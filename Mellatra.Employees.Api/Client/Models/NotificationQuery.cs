/*
 * Extends the base query string with an optional subject parameter, URI-escaped and appended after
 * the base parameters.
 */
using System;
using System.Text;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.Models
{
	public class NotificationQuery: Query
	{
		public string Subject { get; set; }

		public override string ToQueryString()
		{
			var sb = new StringBuilder(base.ToQueryString());
			// A null subject adds nothing, while an empty string still emits "&subject=".
			if(this.Subject != null)
				sb.AppendFormat("&subject={0}", System.Uri.EscapeDataString(this.Subject));
			return sb.ToString();
		}
	}
}
