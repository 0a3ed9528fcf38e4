/*
 * Maps true to Visible and false to Invisible. Unlike ViewStates.Gone, Invisible hides the view
 * but keeps its layout space.
 */
using System;
using Android.Views;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Droid.Converters
{
    public class InvisibleVisibilityValueConverter : MvxValueConverter<bool, ViewStates>
    {
		protected override ViewStates Convert(bool value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value) ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
