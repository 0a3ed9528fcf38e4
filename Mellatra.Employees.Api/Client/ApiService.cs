/*
 * Declares the shared connection state for an API client: user name, password, access token and
 * root URL, plus callback slots for access denial and for stopping and starting data sync, and an
 * awaitable delegate that produces a new token string.
 */
using Mellatra.Employees.Api.Client.Models;
using Mellatra.Employees.Api.Client.v2Models;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Mellatra.Employees.Api.Client.v2Models.Inspections;
using Mellatra.Employees.Api.Models;
using Mellatra.Model;
using Mellatra.Model.Inspections;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
	public interface IApiService
	{
		string UserName { get; set; }

		string Password { get; set; }

		string AccessToken { get; set; }

		string RootUrl { get; set; }

		Action OnAccessDenied { get; set; }

		Action StopDataSync { get; set; }

		Action StartDataSync { get; set; }
		
		/// <summary>
		/// Returns a task whose result is a token string, so a caller can await a refreshed value
		/// before retrying.
		/// </summary>
		Func<Task<string>> RefreshToken { get; set; }
	}
}
