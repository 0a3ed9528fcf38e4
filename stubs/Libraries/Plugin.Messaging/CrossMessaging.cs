// Stand-in for Plugin.Messaging's CrossMessaging (not served here): the device's messaging, whose e-mail task
// records what is sent (see EmailTask.Sent) instead of handing it to a mail app.
namespace Plugin.Messaging
{
	public static class CrossMessaging
	{
		public static IMessaging Current { get; set; } = new Messaging();
	}
}
