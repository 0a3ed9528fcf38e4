/*
 * Holds shared constant values: analytics screen and event names, and the colour palette in two
 * forms. The Pi colours are 0xRRGGBB integers with no alpha byte, so they are paired with
 * AlphaOpaque. The Inspection strings hold the same twelve colours as lowercase "#rrggbb" text.
 * Mellatra.Core.Infrastructure also declares a ColourConstants class, so code that imports both
 * namespaces must qualify the name.
 */
namespace Mellatra.Core
{
	/// <summary>
	/// Name strings grouped for analytics, with one nested struct for screens and one for events.
	/// </summary>
	public struct AnalyticsConstants
	{
		public struct Screens
		{
			public static string SCAN_ASSET_CODE = "Scan Asset Code";
			public static string ASSIGN_ASSET_CODE = "Assign Asset Code";
			public static string EQ_WORKORDERS = "EQ - Work Orders";
			public static string EQ_DETAILS = "EQ - Details";
			public static string EQ_ATTACHMENTS = "EQ - Attachments";
			public static string EQ_GAUGE_READINGS = "EQ – Gauge Readings";
			public static string EQ_WO_HISTORY = "EQ – Work Order History";
		}

		/// <summary>
		/// ASSIGN_ASSET_CODE here has the same text as Screens.ASSIGN_ASSET_CODE, but the fields
		/// are separate, so changing one leaves the other as it was.
		/// </summary>
		public struct Events
		{
			public static string ASSIGN_ASSET_CODE = "Assign Asset Code";
			public static string CREATE_WORK_ORDER = "Create WO from EQ";
		}
	}

    public static class ColourConstants
    {
	    /// <summary>
	    /// 255 is full opacity on the 0–255 alpha scale, for use with the alpha-less Pi integers
	    /// below.
	    /// </summary>
	    public const int AlphaOpaque = 255;

	    // Pi Colours
	    public const int Pi1_OrangeColour = 0xEB6D25;
	    /// <summary>
	    /// Each value packs red, green and blue into the low 24 bits; for example 0xF0484F is red
	    /// 240, green 72 and blue 79.
	    /// </summary>
	    public const int Pi2_RedColour = 0xF0484F;
	    public const int Pi3_GreenColour = 0xB0CD2E;
	    public const int Pi4_BlueColour = 0x137BC1;
	    public const int Pi5_YellowColour = 0xEBCA24;
	    public const int Pi6_GrayColour = 0x999999;
	    public const int Pi7_GrayColour = 0xE6E6E6;
	    public const int Pi8_GrayColour = 0xEBEBEB;
	    public const int Pi9_GrayColour = 0xF1F1F1;
	    public const int Pi10_GrayColour = 0x4D4D4D;
	    public const int Pi11_BlackColour = 0x000000;
	    public const int Pi12_WhiteColour = 0xFFFFFF;

		// Inspection Colours
	    public const string InspectionOrangeColour = "#eb6d25";
	    /// <summary>
	    /// These strings repeat the Pi integers above in hex-string form, so changing one set does
	    /// not change the other.
	    /// </summary>
	    public const string InspectionRedColour = "#f0484f";
	    public const string InspectionGreenColour = "#b0cd2e";
	    public const string InspectionBlueColour = "#137bc1";
	    public const string InspectionYellowColour = "#ebca24";
	    public const string InspectionGray6Colour = "#999999";
	    public const string InspectionGray7Colour = "#e6e6e6";
	    public const string InspectionGray8Colour = "#ebebeb";
	    public const string InspectionGray9Colour = "#f1f1f1";
	    public const string InspectionGray10Colour = "#4d4d4d";
	    public const string InspectionBlackColour = "#000000";
	    public const string InspectionWhiteColour = "#ffffff";

	    //MyWork Colours
        public const string MyWorkCellTrColour  = "#5DB8E0";
	    /// <summary>
	    /// The TR and PM cell colours match TrBlueColour and PmGreenColour in the Infrastructure
	    /// ColourConstants, and the inspection cell colour below matches InspectionOrangeColour.
	    /// </summary>
	    public const string MyWorkCellPmColour  = "#91C439";

	    // Other work Colours
        public const string MyWorkCellInspColour = "#eb6d25";
    }
}
