// Stand-in for Mono.Android (Xamarin.Android): Android.Util (DisplayMetrics, attribute sets, Log, TypedValue).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 2f;
		public float ScaledDensity { get; set; } = 2f;
		public int WidthPixels { get; set; } = 720;
		public int HeightPixels { get; set; } = 1280;
		public float Xdpi { get; set; } = 320f;
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5,
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}
	}

	/// <summary>The attributes of one layout element.</summary>
	public interface IAttributeSet : IJavaObject
	{
		/// <summary>Value by namespace URI (null: any namespace) and local name, or null.</summary>
		string GetAttributeValue(string namespaceUri, string name);
		int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
	}

	/// <summary>One attribute of a layout element, with its XML prefix ("android", "local", ...) and namespace URI.</summary>
	public sealed class LayoutAttribute
	{
		public LayoutAttribute(string prefix, string namespaceUri, string name, string value)
		{
			Prefix = prefix;
			NamespaceUri = namespaceUri;
			Name = name;
			Value = value;
		}

		public string Prefix { get; }
		public string NamespaceUri { get; }
		public string Name { get; }
		public string Value { get; }

		public override string ToString() => (string.IsNullOrEmpty(Prefix) ? string.Empty : Prefix + ":") + Name + "=\"" + Value + "\"";
	}

	/// <summary>The attribute set the layout inflater hands to view constructors.</summary>
	public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		private readonly List<LayoutAttribute> attributes;

		public XmlAttributeSet(string elementName, IEnumerable<LayoutAttribute> attributes)
		{
			ElementName = elementName;
			this.attributes = attributes.ToList();
		}

		/// <summary>The layout element's name (e.g. "TextView" or "Mvx.MvxListView").</summary>
		public string ElementName { get; }

		public string GetAttributeValue(string namespaceUri, string name) =>
			attributes.FirstOrDefault(a => a.Name == name && (namespaceUri == null || a.NamespaceUri == namespaceUri))?.Value;

		public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
		{
			var value = GetAttributeValue(namespaceUri, attribute);
			if (value == null || !value.StartsWith("@"))
				return defaultValue;
			var (kind, name) = Android.Content.Res.ResourceTable.SplitReference(value);
			var id = Android.Content.Res.ResourceTable.IdOf(kind, name);
			return id == 0 ? defaultValue : id;
		}

		public override string ToString() => ElementName + " " + string.Join(" ", attributes);
	}

	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7,
	}

	/// <summary>Logcat: lines go to standard error and to the host's log.</summary>
	public static class Log
	{
		public static int WriteLine(LogPriority priority, string tag, string msg)
		{
			StandInHost.Logcat(priority, tag, msg);
			return 0;
		}

		public static int Debug(string tag, string msg) => WriteLine(LogPriority.Debug, tag, msg);
		public static int Info(string tag, string msg) => WriteLine(LogPriority.Info, tag, msg);
	}
}
