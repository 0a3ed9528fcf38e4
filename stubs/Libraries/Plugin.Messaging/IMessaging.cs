// Stand-in for Plugin.Messaging's IMessaging (not served here): the messaging tasks of the device.
namespace Plugin.Messaging
{
	public interface IMessaging
	{
		IEmailTask EmailMessenger { get; }
	}
}
