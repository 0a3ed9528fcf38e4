/*
 * Gives true only when the status is CommError, and false for every other CommunicationStatus
 * value.
 */
using System;
using System.Globalization;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class RefreshBarVisibilityValueConverter : MvxValueConverter<CommunicationStatus, bool>
    {
        protected override bool Convert(CommunicationStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == CommunicationStatus.CommError;
        }
    }
}
