/*
 * Holds colours as "#rrggbb" strings: the twelve Pi colours, with the same values as the
 * Inspection strings in Mellatra.Core.ColourConstants, plus TR, PM, app-blue and error-red. The
 * class name repeats that other class's name, so code importing both namespaces must qualify it.
 */
namespace Mellatra.Core.Infrastructure
{
	public static class ColourConstants
	{
		public const string Pi1OrangeColour = "#eb6d25";
		public const string Pi2RedColour = "#f0484f";
		public const string Pi3GreenColour = "#b0cd2e";
		public const string Pi4BlueColour = "#137bc1";
		public const string Pi5YellowColour = "#ebca24";
		public const string Pi6GrayColour = "#999999";
		public const string Pi7GrayColour = "#e6e6e6";
		public const string Pi8GrayColour = "#ebebeb";
		public const string Pi9GrayColour = "#f1f1f1";
		public const string Pi10GrayColour = "#4d4d4d";
		public const string Pi11BlackColour = "#000000";
		public const string Pi12WhiteColour = "#ffffff";

		//MyWork Colours
		public const string TrBlueColour = "#5DB8E0";
		public const string PmGreenColour = "#91C439";
		public const string AppBlueColour = "#386FA9";
		public const string ErrorRedColour = "#BE1E2C";
	}
}
