using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Inspections;
using System;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for OfflineRepository.
	/// You should be using this repository to:
	/// 1. Download data for offline use
	/// 2. Upload offline data to remote database
	/// 3. Check last update against user's last update to see if new data is availble
	/// </summary>
	public interface IOfflineRepository
	{
		/// <summary>
		/// Gets the time frequency where the sync will check with the server for updated data.
		/// </summary>
		TimeSpan SyncFrequency { get; }

		/// <summary>
		/// Gets how often local changes are pushed up to the server. It is nullable, unlike
		/// SyncFrequency, so callers must handle the case where no push interval is given.
		/// </summary>
		TimeSpan? PushSyncFrequency { get; }
		/// <summary>
		/// Gets/sets the time of the last push sync. It is settable, so callers can record when a
		/// push happened.
		/// </summary>
		DateTime LastPushSyncTime { get; set; }
		/// <summary>
		/// Incremental data sync pushing local changes up remote
		/// </summary>
		void ProcessPush(Action<DataSyncEventArgs> callback);

		/// <summary>
		/// Incremental data sync downloading remote changes local
		/// </summary>
		void ProcessPull(Action<DataSyncEventArgs> callback);

		/// <summary>
		/// Gets if the sync can occur based on the last syncDate or if it is initally true.
		/// </summary>
		/// <returns>True if the user can sync with the server, false otherwise</returns>
		bool CanSync(UserInfo user, bool initialSync);

		/// <summary>
		/// Resets the syncDate back to midnight of todays date and time zone.
		/// Used when synchronization fails.
		/// </summary>
		void ResetSyncFlag();
	}
}
