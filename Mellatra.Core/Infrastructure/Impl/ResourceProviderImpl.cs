using Mellatra.Employees.Api.Models;
using System;
using System.Globalization;
using System.Resources;

namespace Mellatra.Core.Infrastructure.Impl
{
    public class ResourceProviderImpl : IResourceProvider
    {
        private readonly ResourceManager resources;

        public ResourceProviderImpl()
        {
            #if IOS
                // throws exception: MissingManifestResourceException: Could not find any manifest resource 
                // containing a file named 'Mellatra.Core.Resources.Strings.resources' in the assembly 'Mellatra.iOS'
		        resources = Strings.ResourceManager;
            #elif ANDROID || PORTABLE || WINDOWS_PHONE
            resources = new ResourceManager("Mellatra.Core.Resources.Strings", GetType().Assembly);
            #endif
            if (resources == null) throw new ApplicationException("Could not find resource file Mellatra.Core.Resources.Strings");
        }

		public string GetString(string key, params object[] format)
		{
			string str = resources.GetString(key, CultureInfo.DefaultThreadCurrentCulture);
			if (str != null && format != null && format.Length > 0) str = string.Format(str, format);

            // may be some (string) Resources not loading for android so replace empty string with same result
            if (str == "&#32;") str = str.Replace("&#32;","");

			return str;
		}

		public string GetString(Enum @enum)
		{
			Type type = @enum.GetType();
			string key = string.Format("{0}.{1}.{2}", type.Namespace, type.Name, @enum);
			return GetString(key);
		}

		public string GetString(Frequency frequency, int period)
		{
            int ONE_PERIOD = 1;

            string DAILY_STRING = GetString("daily");
			string WEEKLY_STRING = GetString("weekly");
			string MONTHLY_STRING = GetString("monthly");
			string QUARTERLY_STRING = GetString("quarterly");
			string SEMIANNUAL_STRING = GetString("semiannually");
			string ANNUALLY_STRING = GetString("annually");
			string EVERY_N_DAYS_STRING = GetString("everyNDaysText");
			string EVERY_N_WEEKS_STRING = GetString("everyNWeeksText");
			string EVERY_N_MONTHS_STRING = GetString("everyNMonths");
            string EVERY_N_QUARTERS_STRING = GetString("everyNQuartersText");
			string EVERY_N_SEMIANN_STRING = GetString("everyNSemiannualls");
			string EVERY_N_YEARS_STRING = GetString("everyNYears");
			string ret = "";

            if (frequency == Frequency.Daily)
            {
                ret = period == ONE_PERIOD ?
                    DAILY_STRING :
                    String.Format(EVERY_N_DAYS_STRING, period);
                return ret;
            }
			else if (frequency == Frequency.Weekly)
			{
				ret = period == ONE_PERIOD ?
					WEEKLY_STRING :
					String.Format(EVERY_N_WEEKS_STRING, period);
				return ret;
			}
			else if (period == 1)
				ret = MONTHLY_STRING;
			else if (period == 3)
				ret = QUARTERLY_STRING;
            else if (period == 6)
                ret = SEMIANNUAL_STRING;
            else if (period == 12)
                ret = ANNUALLY_STRING;
            else if (period % 12 == 0)
                ret = String.Format(EVERY_N_YEARS_STRING, period / 12);
            else if (period % 3 == 0 && period < 12)
                ret = String.Format(EVERY_N_QUARTERS_STRING, period / 3);
            else
				ret = String.Format(EVERY_N_MONTHS_STRING, period);
			return ret;
		}
	}
}
