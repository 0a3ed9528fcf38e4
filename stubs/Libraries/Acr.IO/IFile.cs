// Stand-in for Acr.IO's IFile (not served here): a file on the device's storage.
using System.IO;

namespace Acr.IO
{
	public interface IFile
	{
		string Name { get; }
		string FullName { get; }
		bool Exists { get; }
		long Length { get; }
		void Delete();
		Stream Create();
	}
}
