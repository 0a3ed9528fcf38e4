/*
 * Binding converter that turns a CommunicationStatus into display text through
 * AppGlobal.Resources, which Initialize must have set.
 */
using System;
using System.Globalization;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore.Converters;

namespace Mellatra.SharedLib
{
	public class CommunicationStatusValueConverter : MvxValueConverter<CommunicationStatus, string>
	{
		protected override string Convert (CommunicationStatus value, Type targetType, object parameter, CultureInfo culture)
		{
			return AppGlobal.Resources.GetString(value);
		}
	}
}
