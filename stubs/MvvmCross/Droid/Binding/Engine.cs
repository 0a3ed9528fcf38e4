// Stand-in for MvvmCross 3 (Cirrious) Droid: the binding engine (MvxBind parsing, source paths, bindings, binding inflation).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.ExtensionMethods;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.Binders;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace Cirrious.MvvmCross.Binding.Droid.Binders
{
	/// <summary>
	/// Reads binding text: "Target Source[, Converter=Name][, ConverterParameter=x][, FallbackValue=x][, Mode=TwoWay]; ...".
	/// Source is a dotted property path; "." or nothing binds the data context itself. Values may be quoted ('x' or "x").
	/// </summary>
	public static class MvxBindingDescriptionParser
	{
		public static IList<MvxBindingDescription> Parse(string text)
		{
			var result = new List<MvxBindingDescription>();
			if (string.IsNullOrWhiteSpace(text))
				return result;
			foreach (var part in SplitOutsideQuotes(text, ';'))
			{
				var pieces = SplitOutsideQuotes(part, ',');
				if (pieces.Count == 0 || pieces[0].Trim().Length == 0)
					continue;
				var head = pieces[0].Trim();
				var space = head.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
				var description = new MvxBindingDescription
				{
					TargetName = space < 0 ? head : head.Substring(0, space),
					SourcePath = space < 0 ? string.Empty : head.Substring(space + 1).Trim(),
					Mode = MvxBindingMode.Default
				};
				for (var i = 1; i < pieces.Count; i++)
					ApplyOption(description, pieces[i], text);
				result.Add(description);
			}
			return result;
		}

		private static void ApplyOption(MvxBindingDescription description, string option, string text)
		{
			var equals = option.IndexOf('=');
			if (equals < 0)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Binding option '{0}' has no value in '{1}'", option.Trim(), text);
				return;
			}
			var key = option.Substring(0, equals).Trim();
			var value = Unquote(option.Substring(equals + 1).Trim());
			switch (key.ToLowerInvariant())
			{
				case "converter":
					IMvxValueConverterLookup lookup;
					description.Converter = Mvx.TryResolve(out lookup) ? lookup.Find(value) : null;
					if (description.Converter == null)
						MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Converter '{0}' not found (binding '{1}')", value, text);
					break;
				case "converterparameter":
					// Always kept as a string with its quotes removed, whereas MvvmCross's binding
					// parser reads unquoted numbers and true/false as typed values, so
					// ConverterParameter=1 reaches the converter as "1" rather than a number.
					description.ConverterParameter = value;
					break;
				case "fallbackvalue":
					description.FallbackValue = value;
					break;
				case "mode":
					MvxBindingMode mode;
					if (Enum.TryParse(value, true, out mode))
						description.Mode = mode;
					else
						MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Unknown binding mode '{0}' (binding '{1}')", value, text);
					break;
				default:
					MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Unknown binding option '{0}' (binding '{1}')", key, text);
					break;
			}
		}

		private static string Unquote(string value)
		{
			if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0])
				return value.Substring(1, value.Length - 2);
			return value;
		}

		private static List<string> SplitOutsideQuotes(string text, char separator)
		{
			var parts = new List<string>();
			var current = new StringBuilder();
			char quote = '\0';
			foreach (var c in text)
			{
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
					current.Append(c);
				}
				else if (c == '\'' || c == '"')
				{
					quote = c;
					current.Append(c);
				}
				else if (c == separator)
				{
					parts.Add(current.ToString());
					current.Clear();
				}
				else
					current.Append(c);
			}
			if (current.ToString().Trim().Length > 0)
				parts.Add(current.ToString());
			return parts;
		}
	}

	/// <summary>
	/// The binder: for each description finds the target binding (the registered factories first, then the
	/// built-in Android ones, then a public settable property of that name, two-way when a "{Name}Changed" event
	/// stands beside it) and connects it to the source path.
	/// </summary>
	public class MvxAndroidBinder : IMvxBinder
	{
		public IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, IEnumerable<MvxBindingDescription> bindingDescriptions)
		{
			var bindings = new List<IMvxUpdateableBinding>();
			foreach (var description in bindingDescriptions)
			{
				var targetBinding = CreateTargetBinding(target, description.TargetName);
				if (targetBinding == null)
				{
					MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Binding target '{0}' not found on {1}", description.TargetName, target == null ? "null" : target.GetType().Name);
					continue;
				}
				bindings.Add(new MvxFullBinding(source, targetBinding, description));
			}
			return bindings;
		}

		protected virtual IMvxTargetBinding CreateTargetBinding(object target, string targetName)
		{
			if (target == null || string.IsNullOrEmpty(targetName))
				return null;
			IMvxTargetBinding binding;
			IMvxTargetBindingFactoryRegistry registry;
			if (Mvx.TryResolve(out registry) && registry.TryCreateBinding(target, targetName, out binding))
				return binding;
			if (MvxAndroidTargetBindings.BuiltIn.TryCreateBinding(target, targetName, out binding))
				return binding;
			// Only properties are found by reflection: a name such as Click that is an event gets
			// no binding here unless a registered or built-in factory covers it, whereas MvvmCross
			// binds a command to a public event of that name.
			var property = MvxPropertyLookup.Find(target.GetType(), targetName);
			if (property != null && property.CanWrite && property.GetSetMethod() != null)
			{
				var changed = MvxWithEventPropertyInfoTargetBinding.ChangedEventOf(target.GetType(), property);
				return changed != null
					? new MvxWithEventPropertyInfoTargetBinding(target, property, changed)
					: new MvxPropertyInfoTargetBinding(target, property);
			}
			return null;
		}
	}

	/// <summary>Public instance properties by name, the most derived declaration first (so "new" properties win).</summary>
	public static class MvxPropertyLookup
	{
		public static PropertyInfo Find(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (var current = type; current != null; current = current.BaseType)
			{
				var property = current.GetProperties(flags).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
				if (property != null)
					return property;
			}
			foreach (var face in type.GetInterfaces())
			{
				var property = face.GetProperty(name);
				if (property != null && property.GetIndexParameters().Length == 0)
					return property;
			}
			return null;
		}
	}

	/// <summary>
	/// Follows a dotted property path from a root object, listening to PropertyChanged on every step; any
	/// change along the path re-follows it and raises Changed.
	/// </summary>
	public sealed class MvxSourcePath : IDisposable
	{
		private readonly string[] _parts;
		private readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _subscriptions =
			new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
		private object _root;

		public MvxSourcePath(string path)
		{
			path = (path ?? string.Empty).Trim();
			_parts = path.Length == 0 || path == "."
				? new string[0]
				: path.Split('.').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
		}

		public event EventHandler Changed;

		public void SetRoot(object root)
		{
			_root = root;
			Resubscribe();
		}

		/// <summary>The value at the end of the path; false when a step is null or missing.</summary>
		public bool TryGetValue(out object value)
		{
			value = _root;
			for (var i = 0; i < _parts.Length; i++)
			{
				if (value == null)
					return false;
				// A step such as Items[0] is looked up as a property with that literal name, so it
				// is never found and the path fails; MvvmCross source paths accept indexer steps.
				var property = MvxPropertyLookup.Find(value.GetType(), _parts[i]);
				if (property == null || !property.CanRead)
				{
					MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Property '{0}' not found on {1}", _parts[i], value.GetType().Name);
					value = null;
					return false;
				}
				try
				{
					value = property.GetValue(value);
				}
				catch (TargetInvocationException e)
				{
					MvxBindingTrace.Trace(MvxTraceLevel.Error, "Reading {0}.{1} failed: {2}", property.DeclaringType.Name, property.Name, (e.InnerException ?? e).Message);
					value = null;
					return false;
				}
			}
			return true;
		}

		/// <summary>The type of the property at the end of the path (object for the root itself or when unknown).</summary>
		public Type LeafType
		{
			get
			{
				var property = LeafProperty();
				return property == null ? typeof(object) : property.PropertyType;
			}
		}

		public bool TrySetValue(object value)
		{
			if (_parts.Length == 0)
				return false;
			var owner = Owner();
			var property = owner == null ? null : MvxPropertyLookup.Find(owner.GetType(), _parts[_parts.Length - 1]);
			if (property == null || !property.CanWrite || property.GetSetMethod() == null)
				return false;
			property.SetValue(owner, property.PropertyType.MakeSafeValue(value));
			return true;
		}

		private object Owner()
		{
			var value = _root;
			for (var i = 0; i < _parts.Length - 1 && value != null; i++)
			{
				var property = MvxPropertyLookup.Find(value.GetType(), _parts[i]);
				value = property == null || !property.CanRead ? null : property.GetValue(value);
			}
			return value;
		}

		private PropertyInfo LeafProperty()
		{
			if (_parts.Length == 0)
				return null;
			var owner = Owner();
			return owner == null ? null : MvxPropertyLookup.Find(owner.GetType(), _parts[_parts.Length - 1]);
		}

		private void Resubscribe()
		{
			Unsubscribe();
			var value = _root;
			for (var i = 0; i < _parts.Length && value != null; i++)
			{
				var notifying = value as INotifyPropertyChanged;
				if (notifying != null)
				{
					var name = _parts[i];
					PropertyChangedEventHandler handler = (sender, e) =>
					{
						if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
							OnStepChanged();
					};
					notifying.PropertyChanged += handler;
					_subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(notifying, handler));
				}
				if (i == _parts.Length - 1)
					break;
				var property = MvxPropertyLookup.Find(value.GetType(), _parts[i]);
				try
				{
					value = property == null || !property.CanRead ? null : property.GetValue(value);
				}
				catch (TargetInvocationException)
				{
					value = null;
				}
			}
		}

		private void OnStepChanged()
		{
			Resubscribe();
			var handler = Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void Unsubscribe()
		{
			foreach (var pair in _subscriptions)
				pair.Key.PropertyChanged -= pair.Value;
			_subscriptions.Clear();
		}

		public void Dispose()
		{
			Unsubscribe();
			Changed = null;
			_root = null;
		}
	}

	/// <summary>
	/// One live binding between a source path and a target binding. Source changes reach the target on the
	/// UI thread; with TwoWay/OneWayToSource the target's changes are written back to the source.
	/// </summary>
	public sealed class MvxFullBinding : IMvxUpdateableBinding
	{
		private readonly IMvxTargetBinding _target;
		private readonly MvxBindingDescription _description;
		private readonly MvxSourcePath _source;
		private readonly MvxBindingMode _mode;
		private readonly Handler _handler = new Handler(Looper.MainLooper);
		private object _dataContext;
		private bool _disposed;

		public MvxFullBinding(object dataContext, IMvxTargetBinding target, MvxBindingDescription description)
		{
			_target = target;
			_description = description;
			_mode = description.Mode == MvxBindingMode.Default ? target.DefaultMode : description.Mode;
			if (_mode == MvxBindingMode.Default)
				_mode = MvxBindingMode.OneWay;
			_source = new MvxSourcePath(description.SourcePath);
			if (_mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay)
				_source.Changed += OnSourceChanged;
			if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
			{
				_target.ValueChanged += OnTargetChanged;
				_target.SubscribeToEvents();
			}
			DataContext = dataContext;
		}

		public object DataContext
		{
			get { return _dataContext; }
			set
			{
				if (_disposed)
					return;
				_dataContext = value;
				_source.SetRoot(value);
				if (_mode != MvxBindingMode.OneWayToSource)
					UpdateTarget();
			}
		}

		private void OnSourceChanged(object sender, EventArgs e)
		{
			if (Looper.MyLooper() == Looper.MainLooper)
				UpdateTarget();
			else
				_handler.Post(UpdateTarget);
		}

		private void UpdateTarget()
		{
			if (_disposed)
				return;
			object value;
			if (!_source.TryGetValue(out value))
				value = _description.FallbackValue;
			else if (_description.Converter != null)
				value = _description.Converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
			if (value == MvxBindingConstant.UnsetValue)
				value = _description.FallbackValue;
			if (value == MvxBindingConstant.DoNothing)
				return;
			try
			{
				_target.SetValue(value);
			}
			catch (Exception e)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "Setting {0} failed: {1}", _description, e.ToString());
			}
		}

		private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
		{
			if (_disposed)
				return;
			var value = e.Value;
			if (_description.Converter != null)
				value = _description.Converter.ConvertBack(value, _source.LeafType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
			if (value == MvxBindingConstant.DoNothing || value == MvxBindingConstant.UnsetValue)
				return;
			if (!_source.TrySetValue(value))
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Could not write back to source path '{0}'", _description.SourcePath);
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			_source.Dispose();
			_target.ValueChanged -= OnTargetChanged;
			_target.Dispose();
		}

		public override string ToString()
		{
			return _description.ToString();
		}
	}

	/// <summary>
	/// Binding inflation: while a layout is inflated, each view made from an element with an MvxBind
	/// attribute (any namespace prefix) is noted; afterwards each is bound to the binding context.
	/// </summary>
	public static class MvxBindingInflater
	{
		public const string BindAttributeName = "MvxBind";

		[ThreadStatic]
		private static List<List<KeyValuePair<View, string>>> _scopes;

		static MvxBindingInflater()
		{
			LayoutInflater.ViewInflated += OnViewInflated;
		}

		private static void OnViewInflated(object sender, ViewInflatedEventArgs e)
		{
			if (_scopes == null || _scopes.Count == 0)
				return;
			var text = e.Attributes.GetAttributeValue(null, BindAttributeName);
			if (!string.IsNullOrWhiteSpace(text))
				_scopes[_scopes.Count - 1].Add(new KeyValuePair<View, string>(e.View, text));
		}

		public static View Inflate(Context context, IMvxBindingContext bindingContext, int resourceId, ViewGroup root, bool attachToRoot)
		{
			var scope = new List<KeyValuePair<View, string>>();
			if (_scopes == null)
				_scopes = new List<List<KeyValuePair<View, string>>>();
			_scopes.Add(scope);
			View view;
			try
			{
				view = LayoutInflater.From(context).Inflate(resourceId, root, attachToRoot);
			}
			finally
			{
				_scopes.Remove(scope);
			}
			foreach (var pair in scope)
				BindView(bindingContext, pair.Key, pair.Value);
			return view;
		}

		/// <summary>Binds a view to the binding context's DataContext from binding text.</summary>
		public static void BindView(IMvxBindingContext bindingContext, object view, string bindingText)
		{
			IMvxBinder binder;
			if (!Mvx.TryResolve(out binder))
				binder = new MvxAndroidBinder();
			var descriptions = MvxBindingDescriptionParser.Parse(bindingText);
			foreach (var binding in binder.Bind(bindingContext.DataContext, view, descriptions))
				bindingContext.RegisterBinding(view, binding);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Droid.BindingContext
{
	public static class MvxBindingContextOwnerExtensions
	{
		/// <summary>Inflates a layout and binds its MvxBind views to the owner's DataContext (attached when viewGroup is given).</summary>
		public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
		{
			return BindingInflate(owner, resourceId, viewGroup, viewGroup != null);
		}

		public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
		{
			if (owner.BindingContext == null)
				owner.BindingContext = new MvxBindingContext();
			return MvxBindingInflater.Inflate(ContextOf(owner, viewGroup), owner.BindingContext, resourceId, viewGroup, attachToRoot);
		}

		private static Context ContextOf(IMvxBindingContextOwner owner, ViewGroup viewGroup)
		{
			var context = owner as Context;
			if (context != null)
				return context;
			var fragment = owner as AndroidX.Fragment.App.Fragment;
			if (fragment != null && fragment.Activity != null)
				return fragment.Activity;
			var view = owner as View;
			if (view != null && view.Context != null)
				return view.Context;
			if (viewGroup != null && viewGroup.Context != null)
				return viewGroup.Context;
			return global::Android.App.Application.Context;
		}
	}
}
