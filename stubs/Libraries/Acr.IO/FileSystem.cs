// Stand-in for Acr.IO's FileSystem (not served here): the device's storage, here the machine's file system.
namespace Acr.IO
{
	public class FileSystem : IFileSystem
	{
		public static IFileSystem Instance { get; set; } = new FileSystem();

		public IFile GetFile(string path)
		{
			return new File(path);
		}
	}
}
