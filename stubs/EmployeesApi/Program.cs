// Stands in for the remote Employees API server: the command-line entry.
using System;

namespace Mellatra.Stubs.EmployeesApi
{
	public static class Program
	{
		/// <summary>dotnet run --project stubs/EmployeesApi -- --urls http://127.0.0.1:5080 [--seed path] [--quiet]</summary>
		public static int Main(string[] args)
		{
			string url = "http://127.0.0.1:5080";
			string seed = null;
			bool log = true;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--urls" && i + 1 < args.Length)
					url = args[++i].Split(';')[0];
				else if (args[i] == "--seed" && i + 1 < args.Length)
					seed = args[++i];
				else if (args[i] == "--quiet")
					log = false;
			}

			using (EmployeesApiServer server = EmployeesApiServer.Start(url, seed, log))
			{
				Console.WriteLine($"Employees API stand-in listening on {server.BaseUrl} (Ctrl+C to stop)");
				server.WaitForShutdown();
			}
			return 0;
		}
	}
}
