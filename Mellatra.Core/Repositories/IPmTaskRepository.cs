using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for PmTaskRepository.
	/// You should be using this repository to:
	/// 1. Execute server call to retrieve lookup lists or view into repository.
	/// </summary>
	public interface IPmTaskRepository
	{
		/// <summary>
		/// Gets pm tasks the the work order is associated to.
		/// </summary>
		/// <param name="workOrderID">WorkOrder</param>
		Task<IEnumerable<PmTask>> GetByWorkOrder(int workOrderID, bool ttFromTask = false);

		/// <summary>
		/// Gets pm task lines dependent on the pm task.
		/// </summary>
		/// <param name="taskID">The pm task identifier.</param>
		/// <returns>Pm Task Lines.</returns>
		Task<IEnumerable<PmTaskLine>> GetTaskLines(int taskID);

		/// <summary>
		/// Gets pm task lines dependent on the pm task.
		/// </summary>
		/// <param name="workOrderID">The work order identifier.</param>
		/// <returns>Pm Task Lines.</returns>
		Task<IEnumerable<PmTaskLine>> GetTaskLinesByWorkOrder(int workOrderID);

		/// <summary>
		/// Updates a PmTask.
		/// </summary>
		/// <param name="task">The PmTask</param>
		/// <returns>SaveResult</returns>
		Task<SaveResult> UpdateTask(PmTask task);

		/// <summary>
		/// Updates multiple PmTaskLines.
		/// </summary>
		/// <param name="taskLines">List of taskLines</param>
		/// <returns>List of TaskLines with save information.</returns>
		Task<SaveResult> UpdateTaskLines(params PmTaskLine[] taskLines);

		/// <summary>
		/// Gets the first and only impairment timer task attachted to the workorder
		/// </summary>
		/// <param name="workOrderID">The workorder id</param>
		/// <returns>PmImpairmentTaskView</returns>
		Task<PmImpairmentTaskView> GetImpairmentTaskByWorkOrder(int workOrderID);

		/// <summary>
		/// Gets the first and only impairment timer task attached to the workorder
		/// </summary>
		/// <param name="workOrderID">The workorder id</param>
		/// <returns>PmImpairmentTaskView</returns>
		Task<PmImpairmentTaskView> GetUpdatedImpairmentTaskStatusByWorkOrder(int workOrderID);

		/// <summary>
		/// Starts a timer for the impairment task
		/// </summary>
		/// <param name="task">The task to take action upon</param>
		/// <returns>SaveResult</returns>
		Task<SaveResult> StartImpairmentTimer(PmImpairmentTaskView task);

		/// <summary>
		/// Stops a timer for the impairment task
		/// </summary>
		/// <param name="task">The task to take action upon</param>
		/// <returns>SaveResult</returns>
		Task<SaveResult> StopImpairmentTimer(PmImpairmentTaskView task);
	}
}
