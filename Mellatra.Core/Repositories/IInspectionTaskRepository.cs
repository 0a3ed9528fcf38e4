using Mellatra.Core.Models;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Inspection;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for InspectionTaskRepository.
	/// </summary>
	public interface IInspectionTaskRepository
	{
		/// <summary>
		/// List of Inspection tasks related
		/// to provided inspectionId,sectionId and areaId
		/// </summary>
		/// <returns>List of inspection tasks</returns>
		Task<IEnumerable<InspectionTaskViewModel>> GetList(int inspectionId, int sectionId = 0, int areaId = 0);

		/// <summary>
		/// Details of an Inspection task based on the provided taskId
		/// </summary>
		/// <param name="taskId">Id of an inspection task</param>
		/// <returns>Inspection Task details</returns>
		Task<InspectionTaskViewModel> Get(int taskId);

		/// <summary>
		/// Gets all floors of an inspection always
		/// </summary>
		Task<IEnumerable<GenericListView>> GetAllFloors(int inspectionId);

		/// <summary>
		/// Gets the previous result of an task
		/// </summary>
		/// <returns>The lastest previously saved task on this same section and area</returns>
		Task<InspectionTaskVM> GetPreviousTaskResult(int inspectionTaskId);

		/// <summary>
		/// Gets the list of attachments
		/// </summary>
		Task<IEnumerable<TaskAttachmentMetadataVM>> GetAttachments(int inspectionId, int taskId, bool includeDeleted = false);

		/// <summary>
		/// Gets number of incomplete task
		/// </summary>
		Task<int> GetIncompleteTasks(int inspectionId);

		/// <summary>
		/// Saves the inspection task result on the given task Id
		/// </summary>
		/// <param name="attachmentName">A custom attachment file name</param>
		/// <param name="updateLocalOnly">Updates the local database only and does not request a server post. This is most useful for batches into one request/response</param>
		Task<SaveResult> UpdateTask(InspectionTaskResultEntryArgs args, CancellationToken cancelToken, string attachmentName = null, bool updateLocalOnly = false);

		/// <summary>
		/// Saves the inspection task result on the given task Id
		/// </summary>
		/// <param name="args">The args</param>
		/// <param name="cancelToken">The cancellation token</param>
		/// <param name="fileAttachments">The files to upload with the task</param>
		/// <param name="updateLocalOnly">True, if we just want to update the local record and not go down the network path</param>
		Task<SaveResult> UpdateTask(InspectionTaskResultEntryArgs args, CancellationToken cancelToken, FileAttachment[] fileAttachments = null, bool updateLocalOnly = false);

		/// <summary>
		/// Applies all the task to the same rating of the task argument provided
		/// </summary>
		Task<SaveResult> ApplyAllTasks(InspectionSectionResultEntryArgs args);

		/// <summary>
		/// Forces synchronization of task list with the server
		/// </summary>
		/// <returns>Inspection Tasks List</returns>
		Task<DataSyncResult<Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels.InspectionTaskSM>> ForceSync();

		/// <summary>
		/// This force push one at a time inspection tasks to the server. This is to prevent bulk save failures
		/// </summary>
		Task<InspectionPushSyncResults> ForcePush();

		/// <summary>
		/// Updates the list screen to reflect udpated task results
		/// </summary>
		Task UpdateTaskFromList(InspectionTaskResultEntryArgs args);

		/// <summary>
		/// Saving based the calculation of Compliance score and Performance Rating
		/// </summary>
		/// <param name="sectionId">section Id to save</param>
		/// <param name="inspectionId">inspectionId of the section</param>
		/// <param name="areaId">areaId of the section</param>
		/// <returns>Save result</returns>
		Task<SaveResult> SaveSectionRatings(int sectionId, int inspectionId, int areaId);

		/// <summary>
		/// Retreieves an inspection task by its ID
		/// </summary>
		/// <param name="inspectionTaskId">The Id of the inspection task</param>
		/// <returns>The response body</returns>
		Task<InspectionTaskVM> GetInspecttionTaskById(int inspectionTaskId);
	}
}
