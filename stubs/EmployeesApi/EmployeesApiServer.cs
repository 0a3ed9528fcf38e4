// Stands in for the remote Employees API server: starts the in-memory server on a local address.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;
using Mellatra.Stubs.EmployeesApi.Routes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Mellatra.Stubs.EmployeesApi
{
	/// <summary>
	/// The Employees API stand-in: <c>using var server = EmployeesApiServer.Start("http://127.0.0.1:0");</c> then point the
	/// app's BaseUrl at <see cref="BaseUrl"/>. The state lives in <see cref="Store"/> (seeded from seed.json).
	/// </summary>
	public sealed class EmployeesApiServer : IDisposable
	{
		private readonly WebApplication app;

		private EmployeesApiServer(WebApplication app, Store store, string baseUrl)
		{
			this.app = app;
			Store = store;
			BaseUrl = baseUrl;
		}

		/// <summary>The bound address, e.g. http://127.0.0.1:5080 (no trailing slash).</summary>
		public string BaseUrl { get; }

		/// <summary>Everything the server holds; lock it while reading from another thread.</summary>
		public Store Store { get; }

		/// <summary>Starts the server on <paramref name="url"/> (port 0 picks a free port). <paramref name="seedPath"/>
		/// defaults to seed.json beside the program. <paramref name="log"/> writes one line per request to the console.</summary>
		public static EmployeesApiServer Start(string url, string seedPath = null, bool log = false)
		{
			seedPath = seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
			Store store = Store.Load(seedPath);

			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
			{
				ContentRootPath = AppContext.BaseDirectory
			});
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url);
			builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = 64L * 1024 * 1024);

			WebApplication app = builder.Build();

			// The v2 client turns ".../employeeapi/v2" into ".../employeeapi/v2/" and then adds "/route": collapse "//".
			var slashes = new Regex("/{2,}");
			app.Use(async (context, next) =>
			{
				string path = context.Request.Path.Value ?? string.Empty;
				string clean = slashes.Replace(path, "/");
				if (clean.Length > 1 && clean.EndsWith("/"))
					clean = clean.TrimEnd('/');
				if (clean != path)
					context.Request.Path = new PathString(clean);

				if (log)
					Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
				await next();
				if (log && context.Response.StatusCode != 200)
					Console.WriteLine($"{DateTime.Now:HH:mm:ss}   -> {context.Response.StatusCode}");
			});
			app.UseRouting();

			var router = new Router(app, store);
			LoginRoutes.Map(router, store);
			SyncRoutes.Map(router, store);
			TrRoutes.Map(router, store);
			WorkOrderItemRoutes.Map(router, store);
			PmRoutes.Map(router, store);
			EquipmentRoutes.Map(router, store);
			InspectionRoutes.Map(router, store);
			DirectoryRoutes.Map(router, store);
			CommunicationRoutes.Map(router, store);
			GeoDispatchRoutes.Map(router, store);

			app.Start();

			string bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()
				.Addresses.First().TrimEnd('/');
			return new EmployeesApiServer(app, store, bound);
		}

		/// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
		public void WaitForShutdown()
		{
			app.WaitForShutdown();
		}

		public void Dispose()
		{
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
		}
	}
}
