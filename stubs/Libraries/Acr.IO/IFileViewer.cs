// Stand-in for Acr.IO's IFileViewer (not served here): the app only registers it; files are opened through
// the app's own IFileViewerService.
namespace Acr.IO
{
	public interface IFileViewer
	{
	}
}
