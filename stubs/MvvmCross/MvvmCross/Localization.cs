// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.Localization and MvvmCross.Platform.Converters: namespaces the app imports.
using Cirrious.CrossCore.Converters;

namespace Cirrious.MvvmCross.Localization
{
	/// <summary>Looks up a localised text by namespace, type and name.</summary>
	public interface IMvxTextProvider
	{
		string GetText(string namespaceKey, string typeKey, string name);
	}
}

namespace Cirrious.MvvmCross.Platform.Converters
{
	/// <summary>Inverts a bool both ways.</summary>
	public class MvxInvertedBooleanConverter : MvxValueConverter<bool, bool>
	{
		protected override bool Convert(bool value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !value;
		}

		protected override bool ConvertBack(bool value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !value;
		}
	}
}
