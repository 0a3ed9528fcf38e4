// Stand-in for Mono.Android (Xamarin.Android): Java.IO.File over the host file system.
using System.IO;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path ?? string.Empty;
		}

		public File(File parent, string child)
		{
			Path = System.IO.Path.Combine(parent.Path, child);
		}

		public string Path { get; }

		public string AbsolutePath => System.IO.Path.GetFullPath(Path);

		public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

		public bool Mkdirs()
		{
			if (Directory.Exists(Path))
				return false;
			Directory.CreateDirectory(Path);
			return true;
		}

		public bool CreateNewFile()
		{
			if (Exists())
				return false;
			// Missing parent folders are made here, while Java's createNewFile throws IOException
			// instead.
			var dir = System.IO.Path.GetDirectoryName(AbsolutePath);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			using (System.IO.File.Create(Path)) { }
			return true;
		}

		public override string ToString() => Path;
	}
}
