// Stands in for the remote Employees API server: geo-dispatch settings, availability status and location reports.
using System;
using System.Linq;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	/// <summary>
	/// The app's geo-dispatch client is missing from the tree, so these route names are this server's choice:
	/// GET/POST geodispatch/config (GeoDispatchConfig), POST geodispatch/status (EmployeeStatus as a bare number),
	/// POST geodispatch/location (GeoLocation). The real server forwards them to dispatching; here they are stored.
	/// </summary>
	public static class GeoDispatchRoutes
	{
		public static void Map(Router r, Store s)
		{
			r.Get(ApiRoot.V2, "geodispatch/config", c => ConfigOf(s, c.UserID));

			r.Post(ApiRoot.V2, "geodispatch/config", c =>
			{
				var config = c.Read<GeoDispatchConfig>();
				if (config == null)
					return Answers.Failed2("Config", "The settings are missing.");
				s.GeoDispatch[c.UserID] = config;
				return Answers.Saved2(c.UserID);
			});

			r.Post(ApiRoot.V2, "geodispatch/status", c =>
			{
				string text = (c.Body ?? string.Empty).Trim().Trim('"');
				EmployeeStatus status;
				if (int.TryParse(text, out int value))
					status = (EmployeeStatus)value;
				else if (!Enum.TryParse(text, true, out status))
					return Answers.Failed2("Status", "Unknown status.");
				ConfigOf(s, c.UserID).Status = status;
				return Answers.Saved2(c.UserID);
			});

			r.Post(ApiRoot.V2, "geodispatch/location", c =>
			{
				var location = c.Read<GeoLocation>();
				if (location == null || double.IsNaN(location.Latitude) || double.IsNaN(location.Longitude))
					return Answers.Failed2("Location", "The location is missing.");
				s.Locations.Add(new System.Collections.Generic.KeyValuePair<int, GeoLocation>(c.UserID, location));
				return Answers.Saved2(s.Locations.Count(x => x.Key == c.UserID));
			});
		}

		private static GeoDispatchConfig ConfigOf(Store s, int employeeID)
		{
			if (!s.GeoDispatch.TryGetValue(employeeID, out GeoDispatchConfig config))
				s.GeoDispatch[employeeID] = config = new GeoDispatchConfig();
			return config;
		}
	}
}
