// Stand-in for Mono.Android (Xamarin.Android): Android.Content.Res (Resources, TypedArray).
using System;
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	/// <summary>The app's resources: values come from the embedded values files, ids from the Resource class.</summary>
	public class Resources : Java.Lang.Object
	{
		internal static Resources App { get; } = new Resources();

		public static Resources System { get; } = new Resources();

		/// <summary>The stand-in phone's screen: 720 x 1280 pixels at density 2 (xhdpi).</summary>
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		private static string Missing(int id, string kind)
		{
			StandInHost.Warn($"No {kind} value for resource 0x{id:x8} ({ResourceTable.NameOf(id) ?? "unknown"})");
			return null;
		}

		public Color GetColor(int id)
		{
			// A missing value, or one that gives no color, returns black here after a warning;
			// Android throws Resources.NotFoundException for an unknown id.
			var argb = ResourceTable.ParseColor(ResourceTable.ValueOf(id) ?? Missing(id, "color"));
			return argb.HasValue ? new Color(argb.Value) : Color.Black;
		}

		public string GetString(int id)
		{
			var text = ResourceTable.ValueOf(id);
			// A missing string falls back to the resource's name, then to empty text, after a
			// warning; Android throws Resources.NotFoundException instead.
			return text ?? Missing(id, "string") ?? ResourceTable.NameOf(id) ?? string.Empty;
		}

		public float GetDimension(int id)
		{
			// A missing dimension gives 0 here; Android throws Resources.NotFoundException.
			return ResourceTable.ParseDimension(ResourceTable.ValueOf(id) ?? Missing(id, "dimen"), DisplayMetrics) ?? 0f;
		}

		public Drawable GetDrawable(int id) => Drawable.FromResource(id);

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (name == null)
				return 0;
			if (name.Contains('/'))
			{
				var (kind, n) = ResourceTable.SplitReference(name);
				return ResourceTable.IdOf(kind, n);
			}
			return ResourceTable.IdOf(defType ?? string.Empty, name);
		}

		/// <summary>The name of a resource id without kind or package (e.g. "login_button").</summary>
		public string GetResourceEntryName(int id) => ResourceTable.NameOf(id) ?? throw new NotFoundException("Unknown resource id 0x" + id.ToString("x8"));

		public class NotFoundException : global::System.Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	/// <summary>Values of styleable attributes, read from a view's attribute set by attribute name.</summary>
	public class TypedArray : Java.Lang.Object
	{
		private readonly IAttributeSet set;
		private readonly int[] attrs;

		internal TypedArray(IAttributeSet set, int[] attrs)
		{
			this.set = set;
			this.attrs = attrs ?? Array.Empty<int>();
		}

		private string Raw(int index)
		{
			if (set == null || index < 0 || index >= attrs.Length)
				return null;
			var name = ResourceTable.NameOf(attrs[index]);
			return name == null ? null : set.GetAttributeValue(null, name);
		}

		public string GetString(int index)
		{
			var raw = Raw(index);
			if (raw != null && raw.StartsWith("@string/"))
				return ResourceTable.Value("string", raw.Substring("@string/".Length)) ?? raw;
			return raw;
		}

		public int GetInteger(int index, int defValue) => int.TryParse(Raw(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : defValue;

		public void Recycle()
		{
		}
	}
}
