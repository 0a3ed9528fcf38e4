// Stand-in for Mono.Android (Xamarin.Android): Android.Views.LayoutInflater, building views from the app's embedded layout XML.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	/// <summary>What <see cref="LayoutInflater.ViewInflated"/> reports for each view made from a layout element.</summary>
	public sealed class ViewInflatedEventArgs : EventArgs
	{
		internal ViewInflatedEventArgs(View view, XmlAttributeSet attributes, Context context, ViewGroup parent, int layoutId)
		{
			View = view;
			Attributes = attributes;
			Context = context;
			Parent = parent;
			LayoutId = layoutId;
		}

		public View View { get; }
		public XmlAttributeSet Attributes { get; }
		public Context Context { get; }
		/// <summary>The view group it was added to (null for a layout's root when not attached).</summary>
		public ViewGroup Parent { get; }
		/// <summary>The Resource.Layout id of the layout file it came from.</summary>
		public int LayoutId { get; }
	}

	/// <summary>
	/// Inflates Resource.Layout ids: the layout's name comes from the app's Resource+Layout class, its XML from the
	/// app assembly's embedded resource "*.Resources.layout.NAME.axml" (or .xml). Element names are short Android
	/// names (TextView, LinearLayout, ...), full .NET type names, or abbreviations from <see cref="ViewNamespaceAbbreviations"/>.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		private static readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type>();
		private static readonly Dictionary<string, int> generatedIds = new Dictionary<string, int>();

		/// <summary>
		/// Raised for every view made from a layout element, after its children were added, with the element's
		/// attributes (all namespaces). The MvvmCross stand-in uses it to bind views (local:MvxBind, ...).
		/// </summary>
		public static event EventHandler<ViewInflatedEventArgs> ViewInflated;

		/// <summary>Element-name prefixes that stand for a namespace, e.g. "Mvx" for the MvvmCross views.</summary>
		public static IDictionary<string, string> ViewNamespaceAbbreviations { get; } = new ConcurrentDictionary<string, string>
		{
			["Mvx"] = "Cirrious.MvvmCross.Binding.Droid.Views",
		};

		private static readonly string[] androidViewNamespaces = { "Android.Widget", "Android.Views", "Android.Webkit" };

		internal LayoutInflater(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			// Any id in the framework's 0x01 package gives one TextView with id Text1, whatever
			// the layout, where Android inflates the named framework layout, which can hold other
			// or more views.
			var framework = FrameworkLayout(resource);
			if (framework != null)
				return Finish(framework, null, root, attachToRoot);

			var doc = ResourceTable.Layout(resource);
			// An id with no embedded layout throws InflateException, where Android's resource
			// lookup throws Resources.NotFoundException.
			if (doc == null)
				throw new InflateException($"No layout for resource 0x{resource:x8} ({ResourceTable.NameOf(resource) ?? "unknown id"}): embed Resources/layout/NAME.axml in the app assembly");
			var rootElement = doc.Root;
			if (rootElement.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren(rootElement, root, resource);
				return root;
			}
			if (rootElement.Name.LocalName == "include")
				throw new InflateException("<include /> cannot be the root element");
			var attrs = AttributesOf(rootElement);
			var view = CreateView(rootElement.Name.LocalName, attrs, resource);
			var lp = root != null ? root.GenerateLayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"), attrs) : null;
			if (view is ViewGroup group)
				InflateChildren(rootElement, group, resource);
			return Finish(view, attrs, root, attachToRoot, lp, resource);
		}

		private static View Finish(View view, XmlAttributeSet attrs, ViewGroup root, bool attachToRoot, ViewGroup.LayoutParams lp = null, int resource = 0)
		{
			if (root != null && attachToRoot)
			{
				root.AddView(view, lp ?? view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
				Raise(view, attrs, root, resource);
				return root;
			}
			if (lp != null)
				view.LayoutParameters = lp;
			Raise(view, attrs, null, resource);
			return view;
		}

		private View FrameworkLayout(int resource)
		{
			if ((resource & unchecked((int)0xff000000)) != 0x01000000)
				return null;
			var text = new TextView(Context) { Id = Android.Resource.Id.Text1 };
			text.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			return text;
		}

		private static void Raise(View view, XmlAttributeSet attrs, ViewGroup parent, int layoutId)
		{
			if (attrs == null)
				return;
			ViewInflated?.Invoke(null, new ViewInflatedEventArgs(view, attrs, view.Context, parent, layoutId));
		}

		private void InflateChildren(XElement element, ViewGroup parent, int layoutId)
		{
			foreach (var child in element.Elements())
			{
				var name = child.Name.LocalName;
				if (name == "requestFocus")
				{
					parent.RequestFocus();
					continue;
				}
				if (name == "include")
				{
					Include(child, parent);
					continue;
				}
				var attrs = AttributesOf(child);
				if (name == "fragment")
				{
					// The fragment is put inside a FrameLayout made from the tag's attributes,
					// where Android puts the fragment's own view in the tag's place with no
					// wrapper.
					var holder = new FrameLayout(Context, attrs);
					parent.AddView(holder, parent.GenerateLayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"), attrs));
					var className = View.Attr(attrs, "name") ?? attrs.GetAttributeValue(null, "class");
					AndroidX.Fragment.App.FragmentManager.InflateFragmentTag(Context, className, holder, View.Attr(attrs, "tag"));
					continue;
				}
				var view = CreateView(name == "view" ? attrs.GetAttributeValue(null, "class") ?? name : name, attrs, layoutId);
				var lp = parent.GenerateLayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"), attrs);
				// Child elements of a view that is not a ViewGroup are dropped with a warning,
				// where Android's inflater fails on such a layout.
				if (view is ViewGroup group)
					InflateChildren(child, group, layoutId);
				else if (child.HasElements)
					StandInHost.Warn($"Layout {ResourceTable.NameOf(layoutId)}: <{name}> is not a view group; its child elements were left out");
				parent.AddView(view, lp);
				Raise(view, attrs, parent, layoutId);
			}
		}

		private void Include(XElement include, ViewGroup parent)
		{
			var layout = (string)include.Attribute("layout");
			if (layout == null)
				throw new InflateException("<include /> needs a layout attribute");
			var (_, name) = ResourceTable.SplitReference(layout);
			var id = ResourceTable.IdOf("Layout", name);
			if (id == 0)
				throw new InflateException("<include /> names an unknown layout: " + layout);
			var attrs = AttributesOf(include);
			int before = parent.ChildCount;
			Inflate(id, parent, true);
			if (parent.ChildCount != before + 1)
				return;
			var view = parent.GetChildAt(before);
			var includeId = View.Attr(attrs, "id");
			if (includeId != null)
				view.Id = ResolveId(includeId);
			switch (View.Attr(attrs, "visibility"))
			{
				case "visible": view.Visibility = ViewStates.Visible; break;
				case "invisible": view.Visibility = ViewStates.Invisible; break;
				case "gone": view.Visibility = ViewStates.Gone; break;
			}
			if (View.Attr(attrs, "layout_width") != null && View.Attr(attrs, "layout_height") != null)
				view.LayoutParameters = parent.GenerateLayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"), attrs);
		}

		private static XmlAttributeSet AttributesOf(XElement element)
		{
			var list = new List<LayoutAttribute>();
			foreach (var a in element.Attributes())
			{
				if (a.IsNamespaceDeclaration)
					continue;
				var ns = a.Name.NamespaceName;
				var prefix = ns.Length == 0 ? string.Empty : element.GetPrefixOfNamespace(a.Name.Namespace) ?? string.Empty;
				list.Add(new LayoutAttribute(prefix, ns, a.Name.LocalName, a.Value));
			}
			return new XmlAttributeSet(element.Name.LocalName, list);
		}

		private int Size(IAttributeSet attrs, string name)
		{
			var value = View.Attr(attrs, name);
			switch (value)
			{
				// A missing layout_width or layout_height, or a dimension that does not parse,
				// gives WrapContent, where Android's layout params throw when either size is
				// missing.
				case null:
				case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
				case "match_parent":
				case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
				default: return (int)(ResourceTable.ParseDimension(value, Context.Resources.DisplayMetrics) ?? ViewGroup.LayoutParams.WrapContent);
			}
		}

		private View CreateView(string elementName, XmlAttributeSet attrs, int layoutId)
		{
			var type = ResolveViewType(elementName);
			if (type == null)
				throw new InflateException($"Layout {ResourceTable.NameOf(layoutId)}: no view class for <{elementName}>");
			try
			{
				var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
				if (withAttrs != null)
					return (View)withAttrs.Invoke(new object[] { Context, attrs });
				// Falling back to the (Context) constructor and then ApplyAttributes goes beyond
				// Android, whose inflater needs a (Context, AttributeSet) constructor and fails
				// without one.
				var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
				if (plain != null)
				{
					var view = (View)plain.Invoke(new object[] { Context });
					view.ApplyAttributes(attrs);
					return view;
				}
			}
			catch (TargetInvocationException ex)
			{
				throw new InflateException($"Layout {ResourceTable.NameOf(layoutId)}: error inflating <{elementName}>: {ex.InnerException?.Message}", ex.InnerException);
			}
			throw new InflateException($"Layout {ResourceTable.NameOf(layoutId)}: {type.FullName} has no (Context, IAttributeSet) or (Context) constructor");
		}

		/// <summary>The view class for a layout element name, or null.</summary>
		public static Type ResolveViewType(string elementName)
		{
			if (viewTypes.TryGetValue(elementName, out var cached))
				return cached;
			Type found = null;
			if (!elementName.Contains('.'))
			{
				foreach (var ns in androidViewNamespaces)
				{
					found = typeof(View).Assembly.GetType(ns + "." + elementName);
					if (found != null)
						break;
				}
			}
			else
			{
				var fullName = elementName;
				var dot = elementName.IndexOf('.');
				if (ViewNamespaceAbbreviations.TryGetValue(elementName.Substring(0, dot), out var ns))
					fullName = ns + elementName.Substring(dot);
				found = FindType(fullName);
			}
			if (found != null && typeof(View).IsAssignableFrom(found))
			{
				viewTypes[elementName] = found;
				return found;
			}
			return null;
		}

		private static IEnumerable<Assembly> CandidateAssemblies()
		{
			var seen = new HashSet<string>();
			var list = new List<Assembly>();
			void Add(Assembly a)
			{
				if (a != null && !a.IsDynamic && seen.Add(a.FullName))
					list.Add(a);
			}
			Add(StandInHost.AppAssembly);
			if (StandInHost.AppAssembly != null)
				foreach (var name in StandInHost.AppAssembly.GetReferencedAssemblies())
				{
					try { Add(Assembly.Load(name)); }
					catch (Exception) { }
				}
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				Add(a);
			return list;
		}

		private static Type FindType(string fullName)
		{
			var assemblies = CandidateAssemblies().ToList();
			foreach (var a in assemblies)
			{
				var t = a.GetType(fullName, false);
				if (t != null)
					return t;
			}
			foreach (var a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
				{
					if (!typeof(View).IsAssignableFrom(t))
						continue;
					if (string.Equals(t.FullName, fullName, StringComparison.OrdinalIgnoreCase))
						return t;
					var register = t.GetCustomAttribute<RegisterAttribute>(false);
					if (register != null && string.Equals(register.Name.Replace('/', '.'), fullName, StringComparison.OrdinalIgnoreCase))
						return t;
				}
			}
			return null;
		}

		/// <summary>The id for "@+id/name", "@id/name" or "@android:id/name". Unknown names get a generated id.</summary>
		internal static int ResolveId(string value)
		{
			if (value.StartsWith("@android:"))
			{
				var (_, frameworkName) = ResourceTable.SplitReference(value);
				var field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => string.Equals(f.Name, frameworkName.Replace("_", string.Empty), StringComparison.OrdinalIgnoreCase));
				if (field != null)
					return (int)field.GetValue(null);
			}
			var (_, name) = ResourceTable.SplitReference(value);
			var id = ResourceTable.IdOf("Id", name);
			if (id != 0)
				return id;
			// A name not in Resource.Id gets an id made at run time and kept per name, so every
			// use of that name gets the same id; with Android all ids come from the build.
			lock (generatedIds)
			{
				if (!generatedIds.TryGetValue(name, out id))
				{
					id = View.GenerateViewId();
					generatedIds[name] = id;
				}
				ResourceTable.RegisterGenerated("Id", name, id);
				StandInHost.Warn("Layout id '" + name + "' is not in the app's Resource.Id; generated 0x" + id.ToString("x8"));
			}
			return id;
		}

		/// <summary>Text of a text attribute: "@string/x" from the values files, escapes \n and \' undone.</summary>
		internal static string ResolveText(string value)
		{
			if (value == null)
				return null;
			if (value.StartsWith("@string/"))
				return ResourceTable.Value("string", value.Substring("@string/".Length)) ?? value;
			// Gives the resource name itself, not the framework's text for it as Android would.
			if (value.StartsWith("@android:string/"))
				return value.Substring("@android:string/".Length);
			return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
		}

		internal static void ApplyBackground(View view, string value)
		{
			if (value.StartsWith("#") || value.StartsWith("@color/") || value.StartsWith("@android:color/"))
			{
				var argb = ResourceTable.ParseColor(value);
				if (argb.HasValue)
					view.SetBackgroundColor(new Android.Graphics.Color(argb.Value));
				return;
			}
			if (value.StartsWith("@"))
			{
				var (kind, name) = ResourceTable.SplitReference(value);
				view.SetBackgroundResource(ResourceTable.IdOf(kind, name));
			}
		}
	}
}
