using Mellatra.Core.Models;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using Mellatra.Core.Views.Inspections;
namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for InspectionTaskAttachmentRepository.
	/// </summary>
	public interface IInspectionTaskAttachmentRepository
	{
		/// <summary>
		/// Downloads Inspection Task Attachment
		/// </summary>
		/// <param name="attachmentId">The remote file attachment id</param>
		/// <param name="progress">The progress handler action to report progress</param>
		/// <param name="cancelToken">The cancellation token</param>
		/// <param name="downloadFilePath">file path to download, if empty, the default download path will be used</param>
		/// <returns>HttpDownloadResult</returns>
		Task<HttpDownloadResult> Download(int attachmentId, System.Action<HttpFileProgressArgs> progress,
		CancellationToken cancelToken, string downloadFilePath = null);

		/// <summary>
		/// Uploads task attachment to remote server
		/// </summary>
		/// <param name="taskId">The inspection task ID</param>
		/// <param name="filePath">The attachment file path</param>
		/// <param name="progress">The progress handler action</param>
		/// <param name="canelToken">The cancellation token</param>
		/// <returns>The http body content of [SaveResult]</returns>
		Task<Employees.Api.Client.v2Models.SaveResult> Upload(int taskId, string filePath,
			System.Action<HttpFileProgressArgs> progress, CancellationToken canelToken);

		/// <summary>
		/// Saves the Inspection Task Attachment to the local database
		/// so it can be synced down to the server later
		/// </summary>
		/// <returns>SaveResult</returns>
		Employees.Api.Client.v2Models.SaveResult UploadLocal(int taskId, string fileName);

		/// <summary>
		/// Deletes the Inspection Task Attachment on remote server
		/// </summary>
		/// <param name="attachmentId">The inspection task attachment ID</param>
		/// <returns>The http body content of [SaveResult]</returns>
		Task<Employees.Api.Client.v2Models.SaveResult> Delete(int attachmentId);

		/// <summary>
		/// Deletes the Inspection Task Attachment if it's already in device wuing
		/// </summary>
		/// <param name="attachmentId">The inspection task attachment ID</param>
		/// <returns>The http body content of [SaveResult]</returns>
		Employees.Api.Client.v2Models.SaveResult DeleteLocal(int attachmentId);
		/// <summary>
		/// Forrce delete the inspection task attachment
		/// </summary>
		/// <param name="attachmentId">The InspectionTaskAttachment identifier</param>
		Employees.Api.Client.v2Models.SaveResult ForceDeleteLocal(int attachmentId);
	}
}
