// Stand-in for Plugin.Messaging's EmailMessageBuilder (not served here): builds an e-mail step by step.
// Blank addresses are skipped; an attachment must be an existing file.
using System.Collections.Generic;
using System.IO;

namespace Plugin.Messaging
{
	public class EmailMessageBuilder
	{
		private readonly List<string> _to = new List<string>();
		private readonly List<string> _cc = new List<string>();
		private readonly List<string> _bcc = new List<string>();
		private readonly List<EmailAttachment> _attachments = new List<EmailAttachment>();
		private string _subject = string.Empty;
		private string _body = string.Empty;
		private bool _isHtml;

		public EmailMessageBuilder To(string to)
		{
			AddAddress(_to, to);
			return this;
		}

		public EmailMessageBuilder Cc(string cc)
		{
			AddAddress(_cc, cc);
			return this;
		}

		public EmailMessageBuilder Bcc(string bcc)
		{
			AddAddress(_bcc, bcc);
			return this;
		}

		public EmailMessageBuilder Subject(string subject)
		{
			_subject = subject ?? string.Empty;
			return this;
		}

		public EmailMessageBuilder BodyAsHtml(string htmlBody)
		{
			_body = htmlBody ?? string.Empty;
			_isHtml = true;
			return this;
		}

		public EmailMessageBuilder WithAttachment(string filePath, string contentType)
		{
			if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
				throw new FileNotFoundException("The attachment does not exist.", filePath);
			_attachments.Add(new EmailAttachment(filePath, contentType));
			return this;
		}

		public IEmailMessage Build()
		{
			return new EmailMessage(_to, _cc, _bcc, _subject, _body, _isHtml, _attachments);
		}

		private static void AddAddress(List<string> list, string address)
		{
			if (!string.IsNullOrWhiteSpace(address))
				list.Add(address.Trim());
		}
	}
}
