// Stand-in for MvvmCross 3 (Cirrious) CrossCore.Converters: value converters used by bindings.
using System;
using System.Globalization;
using Cirrious.CrossCore.ExtensionMethods;

namespace Cirrious.CrossCore.Converters
{
	public interface IMvxValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	/// <summary>Marks a value a converter cannot produce; bindings then leave the target alone.</summary>
	public static class MvxBindingConstant
	{
		public static readonly object DoNothing = new object();
		public static readonly object UnsetValue = new object();
	}

	/// <summary>Typed converter: the public interface methods cast and call the protected typed overrides.</summary>
	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Convert(Cast<TFrom>(value), targetType, parameter, culture);
			}
			catch (InvalidCastException)
			{
				return MvxBindingConstant.UnsetValue;
			}
		}

		protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return ConvertBack(Cast<TTo>(value), targetType, parameter, culture);
			}
			catch (InvalidCastException)
			{
				return MvxBindingConstant.UnsetValue;
			}
		}

		protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private static T Cast<T>(object value)
		{
			if (value == null)
				return default(T);
			if (value is T typed)
				return typed;
			// MvvmCross casts the value straight to TFrom, so a value of another type gives
			// UnsetValue there; this stub first coerces it with MakeSafeValue, so the string "3"
			// reaches an int converter as 3.
			return (T)typeof(T).MakeSafeValue(value);
		}
	}
}

namespace Cirrious.CrossCore.Converters
{
	public interface IMvxValueConverterLookup
	{
		IMvxValueConverter Find(string converterName);
	}

	public interface IMvxValueConverterRegistry
	{
		void AddOrOverwrite(string name, IMvxValueConverter converter);
	}

	/// <summary>Converters by the name bindings use (Converter=Name).</summary>
	public class MvxValueConverterRegistry : IMvxValueConverterRegistry, IMvxValueConverterLookup
	{
		private readonly System.Collections.Generic.Dictionary<string, IMvxValueConverter> _converters =
			new System.Collections.Generic.Dictionary<string, IMvxValueConverter>();

		public void AddOrOverwrite(string name, IMvxValueConverter converter)
		{
			lock (_converters)
			{
				_converters[name] = converter;
			}
		}

		public IMvxValueConverter Find(string converterName)
		{
			IMvxValueConverter converter;
			lock (_converters)
			{
				return converterName != null && _converters.TryGetValue(converterName, out converter) ? converter : null;
			}
		}
	}

	public static class MvxValueConverterRegistryExtensions
	{
		/// <summary>
		/// Registers each public concrete converter class of the assembly that has a parameterless
		/// constructor, under its class name and under that name without "ValueConverter"/"Converter".
		/// </summary>
		public static void AddOrOverwriteFrom(this IMvxValueConverterRegistry registry, System.Reflection.Assembly assembly)
		{
			foreach (var type in assembly.GetExportedTypes())
			{
				if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(IMvxValueConverter).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
					continue;
				var converter = (IMvxValueConverter)Activator.CreateInstance(type);
				registry.AddOrOverwrite(type.Name, converter);
				foreach (var suffix in new[] { "ValueConverter", "Converter" })
				{
					if (type.Name.EndsWith(suffix, StringComparison.Ordinal) && type.Name.Length > suffix.Length)
					{
						registry.AddOrOverwrite(type.Name.Substring(0, type.Name.Length - suffix.Length), converter);
						break;
					}
				}
			}
		}
	}
}
