/*
 * Turns an EmployeeRole into display text for one-way binding by passing the enum value to
 * AppGlobal.Resources.GetString.
 */
using System;
using System.Globalization;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class EmployeeRoleValueConverter : MvxValueConverter<EmployeeRole, string>
    {
        protected override string Convert(EmployeeRole value, Type targetType, object parameter, CultureInfo culture)
        {
            return AppGlobal.Resources.GetString(value);
        }
    }
}
