using Mellatra.Core.Views.Inspections;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Queries;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Employees.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for InspectionRepository.
	/// You should be using this repository associated with inspection
	/// </summary>
	public interface IInspectionRepository
	{
		/// <summary>
		/// Gets the inspection information by Id
		/// </summary>
		/// <returns>Assigned inspectio for tech</returns>
		Task<Inspection> GetInspection(int inspectionId);

		/// <summary>
		/// Saves the inspection history
		/// </summary>
		Task<SaveResult> SaveInspectionHistory(InspectionHistoryArgs args, bool workStartedDateRequired, bool employeeRequired);

		/// <summary>
		/// Gets all the list work order that are 'todo' and not completed
		/// so I can show the technician their issued inspections
		/// </summary>
		/// <returns>IssuedInspectionsList</returns>
		Task<QueryResult<Inspection>> GetMyIssuedList(IssuedInspectionsListQuery args, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets all the list work order for re-inspection that are 'todo' and not completed
		/// so I can show the tech their inspections that requires correction
		/// </summary>
		Task<QueryResult<RequiresCorrectionListVM>> GetRequiresCorrectionTasks(RequiresCorrectionListQuery args);

		/// <summary>
		/// Get requires correction task details
		/// </summary>
		/// <returns>RequiresCorrectionTaskVM</returns>
		Task<RequiresCorrectionTaskVM> GetRequiresCorrectionTask(int taskId);

		/// <summary>
		/// Creates an on demand inspection
		/// and inserts it into the technician's issued inspection list.
		/// </summary>
		/// <returns>Employees.Api.v2Models.SaveResult</returns>
		Task<Employees.Api.Client.v2Models.SaveResult> CreateOnDemand(ScheduleCreateArgs args);

		/// <summary>
		/// Gets Count of work order that are 'todo' and not completed
		/// used to show number of total issued inspectons of the selected property for the technician.
		/// </summary>
		/// <returns>int of Issued Inspection Count</returns>
		Task<int> GetIssuedListCount(int propertyID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets list of inspection notes of the given inspection
		/// </summary>
		/// <returns>InspectionHistoryVM</returns>
		Task<IEnumerable<InspectionHistoryVM>> GetHistories(int inspectionId);

		/// <summary>
		/// Forces syncjronization with the server regardless
		/// of the user's last update time
		/// </summary>
		/// <returns>List of inspections and its tasks from the server</returns>
		Task<DataSyncResult<InspectionSM>> ForceSync();

		/// <summary>
		/// Gets total time spent of an inspection
		/// based on the inspection notes
		/// </summary>
		int TotalTimeSpent(int inspectionId);

		/// <summary>
		/// Gets the number of unread inspections.
		/// </summary>
		Task<int> UnReadCount();

		/// <summary>
		/// Gets the number of unread inspections for the given property only. UnReadCount above is
		/// not limited to a property, so the two counts can differ.
		/// </summary>
		Task<int> UnreadWorkCountByPropertyId(int propertyID);
		/// <summary>
		/// Marks the inspections as read.
		/// </summary>
		Task MarkAsRead(int workOrderId);

		/// <summary>
		/// Gets called after the unread count is changed
		/// </summary>
		event EventHandler<int> IsNewCountChangedPI;
	}
}
