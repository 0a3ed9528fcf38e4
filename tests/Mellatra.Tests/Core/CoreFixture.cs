using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Stubs.EmployeesApi;
using Xunit;

namespace Mellatra.Tests.Core
{
	/// <summary>
	/// Boots the core once per test run the way the platform does (AppGlobal.Initialize, then App), with the app's data
	/// under a temp folder and BaseUrl pointed at the server stand-in. The core keeps static state, so its tests share it.
	/// </summary>
	public sealed class CoreFixture : IDisposable
	{
		public EmployeesApiServer Server { get; }
		public TestServiceProvider Platform { get; } = new TestServiceProvider();
		public Mellatra.Employees.Api.Models.MobileLoginResult Login { get; }

		public CoreFixture()
		{
			// Each run gets a fresh temp folder as HOME, so no stored data is carried over from an
			// earlier run.
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("mellatra-core-").FullName);
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("en-US");
			// Port 0 lets the system pick a free port, and BaseUrl below is read from the started
			// server.
			Server = EmployeesApiServer.Start("http://127.0.0.1:0");
			AppGlobal.Initialize(Platform);
			Cirrious.CrossCore.Mvx.RegisterSingleton<Mellatra.Core.Services.IFileService>(new LocalFileService());
			new App();
			AppGlobal.BaseUrl = Server.BaseUrl;
			// Sync is paused so that tests decide when pushes happen, as CoreStartupTests does
			// with ForcePush.
			AppGlobal.DataSyncService.Pause();

			// xUnit fixture constructors are synchronous, so the async sign-in and the initial
			// sync are waited on with GetResult. The sync's error callback ignores errors.
			Login = Data.Users.Login("demo\\tech", "tech123").GetAwaiter().GetResult();
			Data.InitialDataSync(e => { }).GetAwaiter().GetResult();
		}

		public void Dispose()
		{
			Server.Dispose();
		}

		public sealed class TestServiceProvider : AbstractSystemServiceProvider
		{
			/// <summary>
			/// Holds the title of each notification sent, in order.
			/// </summary>
			public List<string> Notifications { get; } = new List<string>();

			public override IGeoDispatchService GeoDispatchService => null;
			public override void Log(LogLevel level, string message, Exception ex = null) { }
			/// <summary>
			/// Tests set this to false to act as if the device were offline, and set it back when
			/// done.
			/// </summary>
			public bool Online { get; set; } = true;
			public override bool IsNetworkOnline() => Online;
			public override void OnSignOut(SignOutReason reason) { }
			protected override void SendNotification(string title, string description, object entity) => Notifications.Add(title);
		}
	}

	/// <summary>What the platform registers as IFileService before the app starts: plain files.</summary>
	public sealed class LocalFileService : Mellatra.Core.Services.IFileService
	{
		public void WriteFile(string filePath, byte[] bytes) => File.WriteAllBytes(filePath, bytes);
		public void WriteFile(string filePath, Stream stream) { using (var f = File.Create(filePath)) stream.CopyTo(f); }
		public void DeleteFile(string filePath) => File.Delete(filePath);
		public bool FileExists(string filePath) => File.Exists(filePath);
		/// <summary>
		/// Paths pass through unchanged, and the "external" operations below return the same name
		/// without moving or copying anything.
		/// </summary>
		public string NativePath(string path) => path;
		public string NativeExternalPath(string path) => path;
		public void EnsureDirectoryExists(string dir) => Directory.CreateDirectory(dir);
		public string MoveToExternal(string localFileName) => localFileName;
		public string CopyToExternal(string localFileName) => localFileName;
		public Stream OpenFileStream(string filePath) => File.OpenRead(filePath);
		public Stream CreateNewFileStream(string filePath) => File.Create(filePath);
	}

	/// <summary>
	/// Test classes with [Collection("Core")] share one CoreFixture, and xUnit does not run them in
	/// parallel with each other.
	/// </summary>
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture>
	{
	}
}
