/*
 * Runs background synchronization of the offline repositories in Data.OfflineRepositories. A timer
 * repeatedly calls RunInternal, which visits each repository and pushes local changes when its
 * push schedule is due, then pulls server changes when that push sent something or the pull
 * interval has passed. Pull times are kept in the settings provider under "SYNC-" plus the
 * repository type's full name, while push times live on the repository itself. IsRunning is
 * checked and set by both the timer path and InitialDataSync so they do not start over each other.
 * The runPull and pullResult fields carry results from the ProcessPush and ProcessPull callbacks
 * back to the repository being processed, and RunCompleted ends each run.
 */
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Sql;
using Serilog;
using Serilog.Events;
using SerilogTimings;
using SerilogTimings.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Threading;

namespace Mellatra.Core.Infrastructure.Impl
{
	class DataSyncServiceImpl : IDataSyncService
	{
		/// <summary>
		/// True while RunInternal or InitialDataSync is working; both check it before they start.
		/// </summary>
		public bool IsRunning { get; private set; }
		private readonly ISettingsProvider settings;
		public bool IntialSyncRunning { get; private set; } = false;
		private System.Timers.Timer syncTimer;
		public event EventHandler<DataSyncEventArgs> DataSync;
        public event EventHandler<bool> RunCompleted;
        /// <summary>
        /// Latest pull callback that reported changes for the current repository; reset to null
        /// before each repository is processed.
        /// </summary>
        private DataSyncEventArgs pullResult;
        /// <summary>
        /// Set when a push sent at least one item, which forces a pull in the same pass, or when
        /// the pull interval has elapsed.
        /// </summary>
        private bool runPull;
        private ILogger _log;


        private ILogger Log
        {
            get
            {
                // The logger is created on first use with a ClazzName context property and then
                // reused.
                if (_log == null) _log = Serilog.Log.ForContext("ClazzName", nameof(DataSyncServiceImpl));
                return _log;
            }
        }

        public DataSyncServiceImpl(ISettingsProvider settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Stores DateTime.MinValue as the pull time of each repository in the group, so
        /// GetNextPullSyncTime yields MinValue plus SyncFrequency, which is already past, and the
        /// next pass pulls them. The category is lower-cased first, so "TR" also matches; any other
        /// value throws before anything is stored.
        /// </summary>
        public void ClearLastSync(string category)
        {
            switch (category.ToLower())
            {
                case "tr":
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.MessageRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.WoTrRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.WoHistoryRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.FileAttachmentRepositoryImpl), DateTime.MinValue);
                    break;
                case "pm":
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.EquipmentAttachmentRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.GaugeReadingRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.PmScheduledItemRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.PmTaskRepositoryImpl), DateTime.MinValue);
                    UpdatePullSyncTime(typeof(Mellatra.Core.Repositories.Impl.WoPmRepositoryImpl), DateTime.MinValue);
                    break;
                default:
                    throw new ArgumentException("Invalid type");
            }
            this.settings.Flush();
        }
        /// <summary>
        /// Runs a whole pass on the caller's thread, pulls included, and does nothing when a pass
        /// is already running, no user is set or the app is offline.
        /// </summary>
        public void ForcePush()
        {
            this.RunInternal();
        }

        public void Run()
		{
			// The timer and its handler are created once, so repeated calls do not add extra
			// handlers.
			if (syncTimer == null)
			{
				syncTimer = new System.Timers.Timer(Constants.DATASYNC_WAKEUP_MS);
				syncTimer.Elapsed += delegate (object sender, System.Timers.ElapsedEventArgs args) {
                    // Stopping during the pass keeps ticks from overlapping, and restarting
                    // afterwards makes DATASYNC_WAKEUP_MS the gap between passes rather than a
                    // fixed period.
                    syncTimer.Stop();
					RunInternal();
                    syncTimer.Start();
                };
				syncTimer.Start();
			}
		}

		public void Pause()
		{
			if (syncTimer != null) {
                syncTimer.Stop();
                Log.Warning("DataSync timer paused");
            }
		}

		public void Resume()
		{
			if (syncTimer != null) {
                syncTimer.Start();
                Log.Warning("DataSync timer resumed");
            }
		}

		/// <summary>
		/// On a task, pulls every repository that passes CanSync with the initial flag set, and
		/// hands each result with changes to onProcess instead of raising DataSync. Cancellation is
		/// checked before each repository; a cancelled run returns without flushing settings or
		/// raising RunCompleted. Any exception clears authentication and reaches the caller through
		/// the task.
		/// </summary>
		public Task InitialDataSync(Action<DataSyncEventArgs> onProcess, CancellationToken token = default(CancellationToken))
		{
			return Task.Factory.StartNew(delegate {
                using (Log.BeginTimedOperation("Initial Data Sync"))
				{
					// This throw comes before the try, so the finally below does not clear the
					// IsRunning flag that belongs to the background pass.
					if (IsRunning) {
						Log.Error("Initial data sync aborted - background sync process already running");
						throw new ApplicationException("Synchronization process is already running");
					}
					IsRunning = true;
					IntialSyncRunning = true;
					try {
						var repos = Data.OfflineRepositories.Where((IOfflineRepository x) => x.CanSync(AppGlobal.User, true));
						foreach (IOfflineRepository offline in repos) {
                            using (var operation = Log.OperationAt(LogEventLevel.Information).Begin("Initial Pull for {Repo}", offline.GetType().Name) )
							{
								if (token.IsCancellationRequested) return;
								// Cleared so a previous repository's result is not passed on for
								// this one.
								pullResult = null;
								offline.ProcessPull(ProcessPull);
								if (pullResult != null) {
									onProcess(pullResult);
								}
								// The pull time is recorded even when nothing changed, so the
								// background pass waits a full SyncFrequency before pulling again.
								UpdatePullSyncTime(offline);
								operation.Complete();
							}
						}
						settings.Flush();
						OnCompleted(true);
                    
					} catch (Exception ex) {
						AppGlobal.KillAuth();
						Log.Error(ex, "InitialDataSync Failed");
						throw;
					} finally {
                        // Reset in finally so a failed or cancelled initial sync does not block
                        // later background passes.
                        this.IsRunning = false;
                        this.IntialSyncRunning = false;
                        GC.Collect();
                    }
				}
			}, token);
		}

        /// <summary>
        /// While a pass is running, the task completes with the flag that RunCompleted reports
        /// (whether data changed) and the handler removes itself. If nothing is running, it
        /// completes at once with false.
        /// </summary>
        public Task<bool> WaitForRunCompletionAsync()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            EventHandler<bool> handler = null;
            handler = (sender, e) =>
            {
                tcs.TrySetResult(e);
                RunCompleted -= handler;
            };

            if (IsRunning)
                RunCompleted += handler;
            else
                tcs.SetResult(false);

            return tcs.Task;
        }

        private void OnDataSync(DataSyncEventArgs args)
		{
            // Events without changes are dropped. A change marks the current run as having changed
            // data for RunCompleted, and subscriber exceptions are logged so they cannot stop the
            // sync.
            if (args == null || !args.HasChanges) return;
            dataChangesInCurrentRun = true;
			if (DataSync != null) {
				try {
					DataSync(this, args);
				} catch (Exception x) {
					Log.Error(x, "OnDataSync Callback Failed for ObjectType={ObjectType}", args.ObjectType.Name);
				}
			}
		}

        /// <summary>
        /// Reset at the start of each RunInternal and set by OnDataSync.
        /// </summary>
        private bool dataChangesInCurrentRun = false;
        private void RunInternal()
		{
			// Returns without raising RunCompleted when a pass is running, no user is set or the
			// app is offline.
			if (IsRunning || AppGlobal.User == null || !AppGlobal.IsOnline()) return;
			IsRunning = true;
            dataChangesInCurrentRun = false;
            bool anyDataChanged = false;

            using (Log.BeginTimedOperation("Background Data Sync Process"))
			{
				// A failing repository is logged and the loop moves to the next. A break skips the
				// remaining repositories but still runs the post actions.
				foreach (IOfflineRepository repo in Data.OfflineRepositories) {
					try {
                        //Stop processing if a different user logs in or if user logs off or token is being refreshed
                        if (AppGlobal.User == null || !AppGlobal.IsOnline() || AppGlobal.IsTokenRefreshing)
                            break;
						if (ProcessRepository(repo)) anyDataChanged = true;
					} catch (Exception x) {
						Log.Error(x, "Data Sync Repo Failed Repo={Repo}", repo.GetType().FullName);
					}
				}
                // Wrapped so a failing flush or subscriber still lets IsRunning be reset below.
                try {
                    // Settings are written only when some pull ran, because pull times are the
                    // only values this pass stores there.
                    if (anyDataChanged) settings.Flush();
                    GC.Collect();
                    OnCompleted(this.dataChangesInCurrentRun);
                } catch (Exception x) {
                    Log.Error(x, "Data Sync Post Actions Failed");
                }                    
                IsRunning = false;
			}
		}
        private void OnCompleted(bool dataUpdated)
        {
            if (RunCompleted != null)
                RunCompleted(this, dataUpdated);
        }
        /// <summary>
        /// Pushes if due, then pulls if the push sent data or the pull is due. Example: last pull
        /// 10:00 and SyncFrequency 15 minutes gives next 10:15, so at 10:10 there is no pull unless
        /// the push sent something, and at 10:20 it pulls. Returns whether a pull ran.
        /// </summary>
        private bool ProcessRepository(IOfflineRepository repo)
        {
            if (!repo.CanSync(AppGlobal.User, false)) return false;
            this.runPull = false;
            this.pullResult = null;
            // Taken before the push, so the push's duration does not affect the pull due check.
            DateTime dtNow = DateTime.Now;

            bool retVal = false;

            // Process the push 
            if (this.RunPushNow(repo)) {
                using (var operation = Log.OperationAt(LogEventLevel.Information).Begin("Background Push for {Repo}", repo.GetType().Name)) {
                    repo.ProcessPush(this.ProcessPush);
                    this.UpdatePushSyncTime(repo);
                    // When nothing was sent, the push operation is cancelled so no completion is
                    // logged.
                    if (!this.runPull)
                        operation.Cancel();
                    else
                        operation.Complete();
                }
            }
            // Determine if the pull should still be run (if not already forced via push)
            if (!this.runPull) {

                // With no stored time this returns DateTime.MinValue, so the pull is due at once.
                DateTime nextRun = this.GetNextPullSyncTime(repo);
                this.runPull = dtNow >= nextRun;
            }
            // If so, run it.
            if (this.runPull) {
                using (var operation = Log.OperationAt(LogEventLevel.Information).Begin("Background Pull for {Repo}", repo.GetType().Name))
                {
                    repo.ProcessPull(this.ProcessPull);
                    if (this.pullResult != null) OnDataSync(this.pullResult);
                    this.UpdatePullSyncTime(repo);
                    operation.Complete();
                }
            }

            // Return whether the pull was run so the settings provider can be flushed at the end
            return this.runPull;

        }

        /// <summary>
        /// Pushes that sent nothing are ignored; otherwise a pull is forced in this pass and the
        /// push is reported.
        /// </summary>
        private void ProcessPush(DataSyncEventArgs x)
        {
            if (x.Sent == 0) return;
            this.runPull = true;
            OnDataSync(x);
        }

        /// <summary>
        /// A later callback without changes does not clear an earlier stored result.
        /// </summary>
        private void ProcessPull(DataSyncEventArgs x)
        {
            if (x.HasChanges)
            {
                this.pullResult = x;
            }
        }

        private DateTime GetNextPullSyncTime(IOfflineRepository offline)
        {
            string key = "SYNC-" + offline.GetType().FullName;
            DateTime nextSync = DateTime.MinValue;
            string strLastSync = settings.GetValue(key, null);
            if (strLastSync != null) {
                // DateTime.Parse throws on an unparseable value; RunInternal catches and logs it
                // for that repository.
                nextSync = DateTime.Parse(strLastSync).Add(offline.SyncFrequency);
            }
            return nextSync;
        }
        private void UpdatePullSyncTime(IOfflineRepository offline)
        {
            UpdatePullSyncTime(offline.GetType(), DateTime.Now);
        }

        private void UpdatePullSyncTime(Type repoType, DateTime date)
        {
            string key = "SYNC-" + repoType.FullName;
            settings.SetValue(key, date);
        }

        /// <summary>
        /// Without a PushSyncFrequency the repository pushes on every pass.
        /// </summary>
        protected bool RunPushNow(IOfflineRepository offline)
        {
            if (offline.PushSyncFrequency.HasValue) {
                DateTime dtNow = DateTime.Now;
                DateTime nextPush = this.GetNextPushSyncTime(offline);
                return dtNow >= nextPush;
            }
            else
                return true;
        }
        /// <summary>
        /// Example: last push 09:00 with a 5-minute frequency gives 09:05.
        /// </summary>
        protected DateTime GetNextPushSyncTime(IOfflineRepository offline)
        {
            DateTime dLastRun = offline.LastPushSyncTime;
            return dLastRun.Add(offline.PushSyncFrequency.Value);
        }
        protected void UpdatePushSyncTime(IOfflineRepository offline)
        {
            offline.LastPushSyncTime = DateTime.Now;
        }
		/// <summary>
		/// With the MinValue time the next push time is already past, so the next pass pushes this
		/// repository.
		/// </summary>
		public void ForcePushAtNextSync(IOfflineRepository offline)
		{
            offline.LastPushSyncTime = DateTime.MinValue;
		}

    }
}
