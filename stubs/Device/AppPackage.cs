// Stand-in for the phone (the Android host): what the installer reads from the app package (manifest, application and launcher classes).
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Mellatra.Device
{
	/// <summary>The installed app: its assembly, the manifest's package and version, its [Application] and MainLauncher classes.</summary>
	internal sealed class AppPackage
	{
		public const string AssemblyName = "Mellatra.Android";
		public const string ManifestResource = "Mellatra.Android.Properties.AndroidManifest.xml";

		private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		public Assembly Assembly { get; private set; }
		public string PackageName { get; private set; }
		public int? VersionCode { get; private set; }
		public string VersionName { get; private set; }
		public Type ApplicationType { get; private set; }
		public Type LauncherType { get; private set; }

		public static AppPackage Load()
		{
			var package = new AppPackage { Assembly = System.Reflection.Assembly.Load(new AssemblyName(AssemblyName)) };
			package.ReadManifest();
			// Android finds these classes through the manifest. Here the first matching type found
			// by reflection is taken, and the launcher is one whose [Activity] attribute sets
			// MainLauncher.
			var types = LoadableTypes(package.Assembly);
			package.ApplicationType = types.FirstOrDefault(t => !t.IsAbstract && typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
			package.LauncherType = types.FirstOrDefault(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			return package;
		}

		private void ReadManifest()
		{
			using (var stream = Assembly.GetManifestResourceStream(ManifestResource))
			{
				if (stream == null)
					return;
				var root = XDocument.Load(stream).Root;
				PackageName = (string)root.Attribute("package");
				VersionName = (string)root.Attribute(AndroidNs + "versionName");
				if (int.TryParse((string)root.Attribute(AndroidNs + "versionCode"), out var code))
					VersionCode = code;
			}
		}

		private static Type[] LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				return ex.Types.Where(t => t != null).ToArray();
			}
		}
	}
}
