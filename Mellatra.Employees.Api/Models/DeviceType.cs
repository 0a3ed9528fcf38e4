using System;

namespace Mellatra.Employees.Api.Models
{
	/// <summary>
	/// Values are sparse (no 3, 5–11, 13 or 14), so never step through them by incrementing.
	/// </summary>
	public enum DeviceType : Int32
	{
		// Device type	
		None = 0
		, Email = 1
		, ShortEmail = 2
		, Printer = 4
		, Mobile = 12
		, Other = 15

		// Message type
		, RIMData = 16
		, RIMAttachment = 17

		// Names used by the mobile screens
		, NA = None
		, SmartPhoneOrGateway = Email
		, RimEmail = ShortEmail
		, MobileIndirect = Mobile
		, RimData = RIMData
		, RimAttachments = RIMAttachment
		, BitanCityDudesPhone = 18
		, HudsonseaasgDudesPhone = 19
	}
}
