using System;

namespace Mellatra.Core.Services
{
	/// <summary>
	/// Interface to define service to open external viewer attachment application.
	/// </summary>
	public interface IFileViewerService
	{
		/// <summary>
		/// Opens a given external viewer attachment application.
		/// </summary>
		/// <param name="fullfileName">The local file name</param>
		/// <param name="isAttach">Indicator to determine if external viewer should append in app or is standalone</param>
		/// <param name="HandleAction">The callback action of the OpenResult</param>
		void Open(string fullfileName, bool isAttach, Action<OpenResult> HandleAction);
	}

	/// <summary>
	/// Determines the resultant state of the external view.
	/// </summary>
	public enum OpenResult
	{
		/// <summary>
		/// States the external viewer is a no resultant state and requires no further action.
		/// </summary>
		None = 0,
		/// <summary>
		/// States the external viewer has resulted in a syste erro and prompts alert to ignore or remove local attachment.
		/// </summary>
		Error = 1,
		/// <summary>
		/// States the external viewer has resulted in a removal of local attachment.
		/// </summary>
		Remove = 2
	}
}
