// Part of the Plugin.Messaging stand-in (not served here): the e-mail that EmailMessageBuilder builds.
using System.Collections.Generic;

namespace Plugin.Messaging
{
	public class EmailMessage : IEmailMessage
	{
		/// <summary>
		/// bcc, message and isHtml are accepted but not kept, unlike Plugin.Messaging's
		/// EmailMessage.
		/// </summary>
		public EmailMessage(IEnumerable<string> to, IEnumerable<string> cc, IEnumerable<string> bcc, string subject,
			string message, bool isHtml, IEnumerable<EmailAttachment> attachments)
		{
			To = new List<string>(to).AsReadOnly();
			Cc = new List<string>(cc).AsReadOnly();
			Subject = subject;
			Attachments = new List<EmailAttachment>(attachments).AsReadOnly();
		}

		public IReadOnlyList<string> To { get; private set; }
		public IReadOnlyList<string> Cc { get; private set; }
		public string Subject { get; private set; }
		public IReadOnlyList<EmailAttachment> Attachments { get; private set; }
	}
}
