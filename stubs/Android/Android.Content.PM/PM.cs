// Stand-in for Mono.Android (Xamarin.Android): Android.Content.PM (package manager, manifest enums).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 0x1,
		Mnc = 0x2,
		Locale = 0x4,
		Touchscreen = 0x8,
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Navigation = 0x40,
		Orientation = 0x80,
		ScreenLayout = 0x100,
		UiMode = 0x200,
		ScreenSize = 0x400,
		SmallestScreenSize = 0x800,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 0x1,
		MatchDefaultOnly = 0x10000,
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; internal set; }
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	public class ResolveInfo : Java.Lang.Object
	{
		public string Action { get; internal set; }
	}

	/// <summary>Knows the app's own package (from the host) and which outside apps the phone has.</summary>
	public class PackageManager : Java.Lang.Object
	{
		internal static PackageManager Instance { get; } = new PackageManager();

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// Any other package name throws here, even one that Android would report as installed.
			if (packageName != StandInHost.PackageName)
				throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = packageName, VersionName = StandInHost.VersionName, VersionCode = StandInHost.VersionCode };
		}

		/// <summary>The phone stand-in has an app for every outside action (camera, dialer, mail, browser).</summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			var list = new List<ResolveInfo>();
			// Flags are ignored and no intent filters are checked; an intent with neither a target
			// class nor an action gets an empty list.
			if (intent.ComponentType != null || intent.Action != null)
				list.Add(new ResolveInfo { Action = intent.Action });
			return list;
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}
}
