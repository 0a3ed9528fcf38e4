/*
 * Equipment repository that wraps synchronous calls on a freshly created remote EquipmentService
 * in tasks started at once through Task.Factory.StartNew, each blocking on WaitResult inside its
 * task. The history query chains a second task that runs only after the fetch ends and turns
 * Completed statuses into Approved.
 */
using System.Collections.Generic;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client.Shared;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
	using SaveResult = Mellatra.Employees.Api.Models.SaveResult;

	public class EquipmentRepositoryImpl : IEquipmentRepository
	{
		public EquipmentRepositoryImpl ()
		{
		}

		public Task<SaveResult> AssignAssetCodeToEquipment(int equipmentId, string assetCode)
		{

			var code = new EquipmentAssetCode () {EquipmentId = equipmentId, AssetCode = assetCode };

			return Task<SaveResult>.Factory.StartNew(() => 
				RemoteFactory.Create<EquipmentService>().
				AssignAssetCodeToEquipment(code).WaitResult<SaveResult>());
		}

		public Task<List<EquipmentWorkOrder>> GetWorkOrdersForEquipments (string equipmentId)
		{
			return Task<List<EquipmentWorkOrder>>.Factory.StartNew(() => 
				RemoteFactory.Create<EquipmentService>().
				GetWorkOrdersForEquipments(equipmentId).WaitResult<List<EquipmentWorkOrder>>());

		}

		public Task<List<EquipmentWorkOrder>> GetWorkOrdersHistoryForEquipments (string equipmentId)
		{
			var task = Task<List<EquipmentWorkOrder>>.Factory.StartNew(() => 
				RemoteFactory.Create<EquipmentService>().
				GetWorkOrdersHistoryForEquipment(equipmentId).WaitResult<List<EquipmentWorkOrder>>());

			// Created unstarted; the continuation below starts it whatever the outcome, so a
			// faulted or cancelled fetch gives null instead of an exception.
			var processedTask = new Task<List<EquipmentWorkOrder>>(() => 
				{

				if (!task.IsFaulted && !task.IsCanceled && task.Result != null)
				{
					foreach (var item in task.Result)
					{
						// Items are changed in place, e.g. Completed becomes Approved, while other
						// statuses stay as they are.
						if (item.WorkOrderStatus == WoHistoryEvent.Completed)
							item.WorkOrderStatus = WoHistoryEvent.Approved;
					}

					return task.Result;
				}

				return null;

				});

			task.ContinueWith((args) =>
				{
					processedTask.Start();

				});

			return processedTask;
		}
	}
}
