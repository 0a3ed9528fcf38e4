/*
 * Binding converter that passes null through and otherwise trims and upper-cases the text, so " ab
 * " becomes "AB".
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Teldevia.Core.Converters
{
	public class UpperCaseConverter : MvxValueConverter<string, string>
	{
		protected override string Convert (string value, Type targetType, object parameter, CultureInfo culture)
		{
			return value == null ? null : value.Trim().ToUpper();
		}
	}
}
