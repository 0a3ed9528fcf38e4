using System.IO;

namespace Mellatra.Core.Services
{
	/// <summary>
	/// Service interface for retrieving file data from embedded resources.
	/// </summary>
	public interface IFileService
	{
		/// <summary>
		/// Writes a new file to the specified file, overwriting any existing file with the same path.
		/// </summary>
		/// <param name="filePath">The path to an existing file or the path to be created.</param>
		/// <param name="bytes">The bytes of the file to be written.</param>
		void WriteFile(string filePath, byte[] bytes);

		/// <summary>
		/// Writes a new file to the specified file, overwriting any existing file with the same path.
		/// </summary>
		/// <param name="filePath">The path to an existing file or the path to be created.</param>
		/// <param name="stream">The stream being used to write the file.</param>
		void WriteFile(string filePath, Stream stream);

		/// <summary>
		/// Deletes a file if it exists.
		/// </summary>
		void DeleteFile(string filePath);

		/// <summary>
		/// Determines whether the file exists.
		/// </summary>
		/// <param name="filePath">The path of the file to check.</param>
		/// <returns><c>true</c> if the file exists; otherwise, <c>false</c>.</returns>
		bool FileExists(string filePath);

		/// <summary>
		/// Returns the native path to the file.
		/// </summary>
		/// <param name="path">The file path.</param>
		/// <returns>Native path to the file.</returns>
		string NativePath(string path);

		/// <summary>
		/// Returns the embedded native path to an external file.
		/// </summary>
		/// <param name="path">The external file path.</param>
		/// <returns>Native path to the file.</returns>
		string NativeExternalPath(string path);

		/// <summary>
		/// Creates all directories and subdirectories in external storage path 
		/// Most useful for ensuring directory exists prior to working with it
		/// </summary>
		void EnsureDirectoryExists(string dir);

		/// <summary>
		/// Moves a local file to an external file path. Used most for external viewing application such as camera and gallery.
		/// </summary>
		/// <param name="localFileName">The file name to move located on the user's local path.</param>
		/// <returns>Moved external file name</returns>
		string MoveToExternal(string localFileName);

		/// <summary>
		/// Copies a local file to an external file path. Used most for external viewing application such as camera and gallery.
		/// </summary>
		/// <param name="localFileName">The file name to move located on the user's local path.</param>
		/// <returns>Copies external file name</returns>
		string CopyToExternal(string localFileName);

		/// <summary>
		/// Opens a file stream for a given file path. ie. From File Manager
		/// </summary>
		Stream OpenFileStream(string filePath);

		/// <summary>
		/// Opens a file stream and create a new file for a given file path. ie. From Pictures
		/// </summary>
		Stream CreateNewFileStream(string filePath);
	}
}
