// Stand-in for Acr.IO's IFileSystem (not served here): hands out the files at given paths.
namespace Acr.IO
{
	public interface IFileSystem
	{
		IFile GetFile(string path);
	}
}
