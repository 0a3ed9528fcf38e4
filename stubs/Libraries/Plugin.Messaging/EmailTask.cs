// Part of the Plugin.Messaging stand-in (not served here): the e-mail task. Handing a mail to a mail app is
// another app's job, so each message sent is recorded in Sent, oldest first. Whether a mail account (and
// attachments) are available can be set by the host; both are by default.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
	public class EmailTask : IEmailTask
	{
		private readonly object _gate = new object();
		private readonly List<IEmailMessage> _sent = new List<IEmailMessage>();

		/// <summary>
		/// Plugin.Messaging reads both from the device instead.
		/// </summary>
		public bool CanSendEmail { get; set; } = true;
		public bool CanSendEmailAttachments { get; set; } = true;

		public IReadOnlyList<IEmailMessage> Sent
		{
			get
			{
				lock (_gate)
				{
					return _sent.ToArray();
				}
			}
		}

		public void SendEmail(IEmailMessage email)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			if (!CanSendEmail)
				throw new InvalidOperationException("No mail account is set up on this device.");
			if (email.Attachments.Count > 0 && !CanSendEmailAttachments)
				throw new InvalidOperationException("This device cannot send e-mail attachments.");

			lock (_gate)
			{
				_sent.Add(email);
			}
		}
	}
}
