using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for EquipmentAttachmentRepository.
	/// You should be using this repository to:
	/// 1. Retrieve information regarding EquipmentAttachments
	/// </summary>
	public interface IEquipmentAttachmentRespository
	{
		/// <summary>
		/// Gets list of attachment based on either a workorderID that has only one asset/equipment, or has been locked to one.
		/// </summary>
		/// <param name="workOrderID">The work 000RequestID</param>
		/// <returns>Task of IEnumerable of Equipment Attachments</returns>
		Task<IEnumerable<EquipmentAttachment>> GetByWorkOrder(int workOrderID);

		/// <summary>
		/// Gets list of attachment based on the equipmentID.
		/// </summary>
		/// <param name="equipmentId">EquipmentID</param>
		/// <returns>Task of List of Equipment Attachments</returns>
		Task<List<EquipmentAttachment>> GetByEquipment(int equipmentId);

		/// <summary>
		/// Views an attachment by its locally assigned Id
		/// </summary>
		/// <param name="id">The FileAttachmentID</param>
		/// <param name="onDownload">The progress delegate to update the download progress</param>
		/// <param name="cancelToken">The cancellation token to cancel the download</param>
		/// <returns>Task of FileModel</returns>
		Task<FileView> ViewAttachment(int id, Action<DownloadProgressEventArgs> onDownload, CancellationToken cancelToken);

		/// <summary>
		/// Views attachment from the local storage
		/// </summary>
		/// <returns>Task of FileModel</returns>
		Task<FileView> ViewAttachmentForEquipment(int id, Action<DownloadProgressEventArgs> onDownload, CancellationToken cancelToken);
	}
}
