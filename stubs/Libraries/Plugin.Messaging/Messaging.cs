// Part of the Plugin.Messaging stand-in (not served here): the default messaging, with one e-mail task.
namespace Plugin.Messaging
{
	public class Messaging : IMessaging
	{
		private readonly EmailTask _email = new EmailTask();

		public IEmailTask EmailMessenger
		{
			get { return _email; }
		}
	}
}
