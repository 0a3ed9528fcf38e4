// Stand-in for Acr.IO's FileViewer (not served here): the file viewer the app registers as IFileViewer.
namespace Acr.IO
{
	public class FileViewer : IFileViewer
	{
		public static IFileViewer Instance { get; set; } = new FileViewer();
	}
}
