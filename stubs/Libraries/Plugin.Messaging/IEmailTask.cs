// Stand-in for Plugin.Messaging's IEmailTask (not served here): sends e-mail through the device's mail app.
namespace Plugin.Messaging
{
	public interface IEmailTask
	{
		bool CanSendEmail { get; }
		bool CanSendEmailAttachments { get; }
		void SendEmail(IEmailMessage email);
	}
}
