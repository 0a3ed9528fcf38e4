// Stand-in for Acr.IO's File (not served here): a file at a path, read fresh from the disk on each call.
using System.IO;

namespace Acr.IO
{
	public class File : IFile
	{
		public File(string path)
		{
			FullName = Path.GetFullPath(path);
		}

		public string Name
		{
			get { return Path.GetFileName(FullName); }
		}

		public string FullName { get; private set; }

		public bool Exists
		{
			get { return System.IO.File.Exists(FullName); }
		}

		public long Length
		{
			get { return new FileInfo(FullName).Length; }
		}

		public void Delete()
		{
			System.IO.File.Delete(FullName);
		}

		public Stream Create()
		{
			return System.IO.File.Create(FullName);
		}

		public override string ToString()
		{
			return FullName;
		}
	}
}
