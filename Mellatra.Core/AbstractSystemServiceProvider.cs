/*
 * Leaves logging, network state, sign-out, posting notifications and the geo-dispatch service to
 * the platform's subclass, and implements only the sync hook that turns created work orders into
 * SendNotification calls.
 */
using System;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core
{
	/// <summary>
	/// Base of the platform's system service provider: turns the work orders that a sync brings in into notifications.
	/// </summary>
	public abstract class AbstractSystemServiceProvider : ISystemServiceProvider
	{
		public abstract IGeoDispatchService GeoDispatchService { get; }

		public string DeviceInfo { get; protected set; }

		public abstract void Log(LogLevel level, string message, Exception ex = null);

		public abstract bool IsNetworkOnline();

		public abstract void OnSignOut(SignOutReason reason);

		public virtual void NotifyDataSync(DataSyncEventArgs args)
		{
			// Only incoming syncs that created objects lead to notifications; outgoing syncs and
			// null arguments are ignored.
			if (args == null || args.Direction != DataSyncDirection.Incoming || args.ObjectsCreated == null)
				return;

			foreach (var entity in args.ObjectsCreated)
			{
				var tr = entity as WorkOrderTr;
				if (tr != null)
				{
					// A TR work order is titled with its display id and described by its
					// instructions; continue skips the PM check for it.
					SendNotification("New work order " + tr.DisplayID, tr.Instructions, tr);
					continue;
				}

				var pm = entity as WorkOrderPm;
				if (pm != null)
				{
					// A PM work order uses its Title as the description; entities of any other
					// type bring no notification.
					SendNotification("New PM work order " + pm.DisplayID, pm.Title, pm);
				}
			}
		}

		protected abstract void SendNotification(string title, string description, object entity);
	}
}
