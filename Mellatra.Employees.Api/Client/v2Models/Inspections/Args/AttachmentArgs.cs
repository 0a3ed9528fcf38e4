/*
 * Carries one attachment as a file name plus its raw byte content.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class AttachmentArgs
	{
		public virtual string FileName { get; set; }

		public virtual byte[] Content { get; set; }
	}
}
