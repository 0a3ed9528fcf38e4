/*
 * Base for offline repositories that passes the database and settings providers up to
 * AbstractOfflineRepository, fixes the push sync interval to Constants.INSPECTION_PUSH_SYNC_TIME
 * and requires subclasses to supply an asynchronous push sync count.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using Mellatra.Employees.Api.Client.Shared;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Mellatra.Core.Infrastructure;
using Plugin.Messaging;
using Cirrious.MvvmCross.Plugins.Messenger;


namespace Mellatra.Core.Repositories.Impl
{
	public abstract class AbstractInspectionOfflineRepository : AbstractOfflineRepository
	{
		public abstract Task<int> GetPushSyncCountAsync();

		protected AbstractInspectionOfflineRepository (IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider) : base (databaseProvider, settingsProvider)
		{
		}

		public override TimeSpan? PushSyncFrequency 
		{
			get 
			{
				return Constants.INSPECTION_PUSH_SYNC_TIME;
			}
		}		
		
	}
}
