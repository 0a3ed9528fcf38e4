// Stand-in for Plugin.Messaging's e-mail attachment (not served here): a file on the device and its MIME type.
using System.IO;

namespace Plugin.Messaging
{
	public class EmailAttachment
	{
		public EmailAttachment(string filePath, string contentType)
		{
			FilePath = filePath;
			ContentType = contentType;
		}

		public string FilePath { get; private set; }
		public string FileName
		{
			get { return Path.GetFileName(FilePath); }
		}
		public string ContentType { get; private set; }
	}
}
