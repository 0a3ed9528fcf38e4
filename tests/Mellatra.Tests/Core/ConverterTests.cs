/*
 * Each test checks a value converter both ways, calling Convert and ConvertBack through the
 * IMvxValueConverter interface.
 */
using System.Globalization;
using Cirrious.CrossCore.Converters;
using Mellatra.Core.Converters;
using Xunit;

namespace Mellatra.Tests.Core
{
	/// <summary>The value converters the screens bind through, called the way the binding engine calls them.</summary>
	public class ConverterTests
	{
		[Fact]
		public void DollarAmountsShowTwoDecimalsAndReadBackRoundedWithBlankAsZero()
		{
			IMvxValueConverter dollars = new DollarValueConverter();
			var culture = CultureInfo.InvariantCulture;
			// The thread's culture is pinned too, so the "." decimal point and the expected text
			// do not depend on the machine's culture, whichever culture the converter reads.
			CultureInfo.CurrentCulture = culture;

			Assert.Equal("12.50", dollars.Convert(12.5, typeof(string), null, culture));
			// Three decimals come back rounded to two: 12.346 reads as 12.35.
			Assert.Equal(12.35, dollars.ConvertBack("12.346", typeof(double), null, culture));
			// Text that is only blank reads as zero rather than failing.
			Assert.Equal(0.0, dollars.ConvertBack(" ", typeof(double), null, culture));
		}

		[Fact]
		public void MissingNumberIsMinusOneBothWays()
		{
			IMvxValueConverter numbers = new NullIntegerValueConverter();

			// A null number shows as -1, and -1 reads back as null, so the two directions match
			// up.
			Assert.Equal(-1, numbers.Convert(null, typeof(int), null, CultureInfo.InvariantCulture));
			Assert.Null(numbers.ConvertBack(-1, typeof(int?), null, CultureInfo.InvariantCulture));
			// Any other value passes through unchanged.
			Assert.Equal(7, numbers.ConvertBack(7, typeof(int?), null, CultureInfo.InvariantCulture));
		}
	}
}
