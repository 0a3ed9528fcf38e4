/*
 * Base for repositories that pull server changes into the local database. ProcessPullResult reads
 * the last server hash stored under a settings key and passes it to a caller-supplied sync
 * function. It reports the change counts to an optional callback, then hands the result to
 * ProcessPullServerResult, which applies deletes, updates and creates and stores the new hash in
 * one ReadCommitted unit of work. The isSyncPullRunning and isSyncPushRunning flags are shared
 * state: a pull returns early while one is already marked running, and CanSync answers false while
 * either is set. ProcessPush and ProcessPull do nothing here, so subclasses override them to drive
 * these helpers.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using Mellatra.Core.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Sql;
using System.Threading.Tasks;
using Serilog;
using SerilogTimings.Extensions;

namespace Mellatra.Core.Repositories.Impl
{
    public abstract class AbstractOfflineRepository : IOfflineRepository
    {
        /// <summary>
        /// Raised by ProcessPullResult for the length of a pull and cleared in its finally block or
        /// by ResetSyncFlag; read by CanSync and by ProcessPullResult to skip an overlapping pull.
        /// </summary>
        protected bool isSyncPullRunning;
        /// <summary>
        /// Only read in this class, by CanSync; raising and clearing it is left to subclasses.
        /// </summary>
        protected bool isSyncPushRunning;
        protected ILogger _log;
        protected static ISystemServices _services;

        protected ISettingsProvider SettingsProvider { get; private set; }
        protected IDatabaseProvider DB { get; private set; }

        protected ILogger Log
        {
            get
            {
                // Built on first use and cached; every "Impl" in the runtime type name is removed,
                // so a subclass named FooRepositoryImpl logs with ClazzName "FooRepository".
                if (_log == null)
                    _log = Serilog.Log.ForContext("ClazzName", GetType().Name.Replace("Impl", ""));
                return _log;
            }
        }
                
        protected static ISystemServices SystemServices
        {
            get
            {
                // Static, so one instance resolved from the Mvx container on first access is
                // shared by every repository subclass.
                _services = _services ?? Cirrious.CrossCore.Mvx.Resolve<ISystemServices>();
                return _services;
            }
        }
        
        public virtual TimeSpan SyncFrequency
        {
            get
            {
                return Constants.DEFAULT_SYNC_TIME;
            }
        }

        /// <summary>
        /// Null here means this base class sets no separate push interval; subclasses may return
        /// one.
        /// </summary>
        public virtual TimeSpan? PushSyncFrequency
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// DateTime.MinValue means no push time has been recorded yet.
        /// </summary>
        public virtual DateTime LastPushSyncTime
        {
            get;
            set;
        } = DateTime.MinValue;

        protected AbstractOfflineRepository(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider)
        {
            DB = databaseProvider;
            SettingsProvider = settingsProvider;
        }

        /// <summary>
        /// The user and initialSync arguments are ignored here; the answer depends only on the two
        /// running flags.
        /// </summary>
        public virtual bool CanSync(UserInfo user,  bool initialSync)
        {
            return !isSyncPullRunning && !isSyncPushRunning;
        }

        public virtual void ProcessPush(Action<DataSyncEventArgs> callback)
        {
        }

        public virtual void ProcessPull(Action<DataSyncEventArgs> callback = null)
        {
        }
       
        /// <summary>
        /// hashKey names the settings entry holding the last server hash; syncFunc receives that
        /// hash, or null when none is stored, and returns the changes. insert is required for
        /// creates, while update and delete default to null, in which case those rows are skipped.
        /// </summary>
        protected virtual void ProcessPullResult<T>(string hashKey, 
                               Func<string, DataSyncResult<T>> syncFunc, 
                               Action<DataSyncEventArgs> callback, 
                               Action<T, IDbConnection> insert, 
                               Action<T, IDbConnection> update = null, 
                               Action<int, IDbConnection> delete = null)
        {
            using (var op = Log.OperationAt(Serilog.Events.LogEventLevel.Information, Serilog.Events.LogEventLevel.Information).Begin("ProcessPullResult"))
            {
                // A call made while a pull is marked running returns at once: syncFunc and the
                // callback are not called, and the timing operation is disposed without being
                // completed.
                if (isSyncPullRunning)
                    return;

                isSyncPullRunning = true;

                try
                {
                    var hash = SettingsProvider.GetValue(hashKey, null);
                    DataSyncResult<T> result = syncFunc(hash);
                    // The counts are taken from the server result before any local write, so the
                    // callback sees what is about to be applied.
                    var args = result.ToIncomingEventArgs();

                    if (callback != null)
                    {
                        // The callback runs before the database writes; if it throws, nothing is
                        // written and the finally block still clears the flag.
                        callback(args);
                    }

                    ProcessPullServerResult(hashKey, result, insert, update, delete);
                    // Reached only when syncFunc, the callback and the writes all return normally;
                    // an exception leaves the operation uncompleted and propagates to the caller.
                    op.CompleteWithMessage("C={Creates} U={Updates} D={Deletes}", args.Creates, args.Updates, args.Deletes);
                }
                finally
                {
                    // Cleared in finally so that a throwing syncFunc or database write does not
                    // leave every later pull and CanSync blocked.
                    isSyncPullRunning = false;
                }
            }
        }

        protected void ProcessPullServerResult<T>(string hashKey,
                                                  DataSyncResult<T> result,
                                                  Action<T, IDbConnection> insert,
                                                  Action<T, IDbConnection> update,
                                                  Action<int, IDbConnection> delete)
        {
            // With no changes no unit of work is opened and the stored hash stays as it was.
            if (!result.HasChanges)
                return;

            DB.UnitOfWork(
                x =>
                {
                    // Deletes run first, then updates, then creates; each group runs only when
                    // both its array and its handler are non-null.
                    if (result.Deletes != null && delete != null)
                    {
                        Log.Verbose("Starting deletes - " + result.Deletes.Length);
                        result.Deletes.Each(id=> delete(id, x));
                    }
                    if (result.Updates != null && update != null)
                    {
                        Log.Verbose("Starting Updates - " + result.Updates.Length);
                        result.Updates.Each(t=> update(t,x));
                    }
                    if (result.Creates != null && insert != null)
                    {
                        Log.Verbose("Starting Creates - " + result.Creates.Length);
                        result.Creates.Each(t=> insert(t, x));
                    }
                    // The hash is written through the same connection as the row changes, so the
                    // next pull starts from this result; an empty hash leaves the previous one in
                    // place.
                    if (!result.Hash.IsEmpty())
                    {
                        x.UpdateSetting(hashKey, result.Hash);
                    }
                },                
                // Isolation level
                // Specifies what is visible and lockable while the UnitOfWork is active.
                IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Same steps as ProcessPullServerResult, run through UnitOfWorkAsync; ProcessPullResult
        /// calls the synchronous version, so subclasses call this one themselves.
        /// </summary>
        protected async Task ProcessPullServerResultAsync<T>(string hashKey,
                                                  DataSyncResult<T> result,
                                                  Action<T, IDbConnection> insert,
                                                  Action<T, IDbConnection> update,
                                                  Action<int, IDbConnection> delete)
        {
            if (!result.HasChanges)
                return;

            await DB.UnitOfWorkAsync(
                x =>
                {
                    if (result.Deletes != null && delete != null)
                    {
                        Log.Verbose("Starting deletes - " + result.Deletes.Length);
                        result.Deletes.Each(id=> delete(id, x));
                    }
                    if (result.Updates != null && update != null)
                    {
                        Log.Verbose("Starting Updates - " + result.Updates.Length);
                        result.Updates.Each(t=> update(t,x));
                    }
                    if (result.Creates != null && insert != null)
                    {
                        Log.Verbose("Starting Creates - " + result.Creates.Length);
                        result.Creates.Each(t=> insert(t, x));
                    }
                    if (!result.Hash.IsEmpty())
                    {
                        x.UpdateSetting(hashKey, result.Hash);
                    }
                },                
                // Isolation level
                // Specifies what is visible and lockable while the UnitOfWork is active.
                IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Clears only the pull flag, for example after an interrupted pull; the push flag is left
        /// as is.
        /// </summary>
        public void ResetSyncFlag()
        {
            isSyncPullRunning = false;
        }
    }
}
