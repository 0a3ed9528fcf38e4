// Stand-in for Plugin.Messaging's IEmailMessage (not served here): an e-mail ready to send.
using System.Collections.Generic;

namespace Plugin.Messaging
{
	public interface IEmailMessage
	{
		IReadOnlyList<string> To { get; }
		IReadOnlyList<string> Cc { get; }
		string Subject { get; }
		IReadOnlyList<EmailAttachment> Attachments { get; }
	}
}
