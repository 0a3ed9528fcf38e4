using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Mellatra.Core.Services;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for FileAttachmentRepository.
	/// You should be using this repository to:
	/// 1. Retrieve information regarding WoAttachment and Local Attachment
	/// 2. Request Local Attachment to be synced up to the server
	/// </summary>
	public interface IFileAttachmentRepository
	{
		/// <summary>
		/// Gets list of attachment based on either a workorderID that has only one asset/equipment, or has been locked to one.
		/// </summary>
		/// <param name="workOrderID">The work order ID</param>
		/// <param name="module">The module type</param>
		Task<IEnumerable<FileAttachment>> GetByWorkOrder(int workOrderID, Module module = Module.TR);

		/// <summary>
		/// Views an attachment by its locally assigned Id
		/// </summary>
		/// <param name="id">The FileAttachmentID</param>
		/// <param name="onDownload">The progress delegate to update the download progress</param>
		/// <param name="cancelToken">The cancellation token to cancel the download</param>
		Task<FileView> ViewAttachment(int id, Action<DownloadProgressEventArgs> onDownload, CancellationToken cancelToken);

		/// <summary>
		/// Creates an attachment and stores it locally until it has to be synced up to server.
		/// </summary>
		/// <param name="attachment">The attachment to create</param>
		/// <param name="module">The module type</param>
		/// <returns>SaveResult</returns>
		Task<SaveResult> Create(FileAttachment attachment, Module module = Module.TR);

		/// <summary>
		/// Checks if the file attachment is valid
		/// </summary>
		SaveResult IsValid(FileAttachment attachment, bool bypassWoIdCheck);
	}

	/// <summary>
	/// Interface for GaugeReadingRepository.
	/// You should be using this repository to:
	/// 1. Retrieve information regarding Meter attached to EquipmentAttachment
	/// </summary>
	public interface IGaugeReadingRepository
	{
		/// <summary>
		/// Gets list of gauge reading based on workOrderID.
		/// </summary>
		/// <param name="workOrderID">The work order ID</param>
		Task<IEnumerable<GaugeReading>> GetByWorkOrder(int workOrderID);

		/// <summary>
		/// Gets list of gauge reading based on guageID.
		/// </summary>
		/// <param name="guageId">Guage ID in question</param>
		Task<IEnumerable<GaugeReading>> GetReadingsByGuageId(int guageId);

		/// <summary>
		/// Gets gauges for equipment
		/// </summary>
		/// <param name="equipmentId"> Id of the equipment in question</param>
		Task<IEnumerable<GaugeReading>> GetGaugesForEquipment(int equipmentId);

		/// <summary>
		/// Updates gauge readings
		/// </summary>
		/// <param name="reading">The gauge reading</param>
		Task<SaveResult> Update(GaugeReading reading);
	}
}
