/*
 * Supplies the counts shown for a user's and a manager's work lists, and the number of local rows
 * still to be uploaded. Each public method runs on a Task.Factory.StartNew task and blocks inside
 * it on the inner work. My-work counts come from the TR, PM and inspection repositories, and
 * manager counts come from the remote MobileService. Both depend on AppGlobal.User's flags and on
 * the permissions coreRepository returns for the property. A category that is not allowed is left
 * out of the dictionary rather than stored as zero.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Newtonsoft.Json;
using Serilog;
using WoListType = Mellatra.Core.WoListType;

namespace Mellatra.Core.Repositories.Impl
{
    public class CommonRepositoryImpl : ICommonRepository
    {
        #region Injected Repositories

        private readonly ICoreRepository coreRepository;

        private readonly IWoTrRepository trRepository;
        private readonly IWoPmRepository pmRepository;

        private IInspectionRepository inspectionRepository;
        /// <summary>
        /// Resolved from the Mvx container on first use and then reused, so the inspection
        /// repository is not needed at construction.
        /// </summary>
        public IInspectionRepository InspectionRepository
        {
            get
            {
                inspectionRepository = inspectionRepository ?? Mvx.Resolve<IInspectionRepository>();
                return inspectionRepository;
            }
        }

        #endregion

        private readonly IDatabaseProvider db;
        /// <summary>
        /// Four statements each return one count: completed or rejected PM work orders, and
        /// attachments, history entries and messages with negative IDs. GetUnsynchronizedCount adds
        /// them up.
        /// </summary>
        private const string SYNC_SQL = @"
SELECT COUNT(*) FROM WorkOrderPm WHERE DateCompleted IS NOT NULL OR DateRejected IS NOT NULL;
SELECT COUNT(*) FROM FileAttachments WHERE FileAttachmentID < 0;
SELECT COUNT(*) FROM WoHistory WHERE WoHistoryID < 0;
SELECT COUNT(*) FROM Messages WHERE MessageID < 0;";

        public CommonRepositoryImpl(IDatabaseProvider databaseProvider, ICoreRepository coreRepository, IWoTrRepository trRepository, IWoPmRepository pmRepository)
        {
            db = databaseProvider;
            this.coreRepository = coreRepository;
            this.trRepository = trRepository;
            this.pmRepository = pmRepository;
        }

        /// <summary>
        /// Waits for GetMyWorkCounts and sums its values; for example, TR 3 and PM 2 give 5, and
        /// with no category allowed the sum is 0.
        /// </summary>
        public Task<int> GetMyWorkTotal(int? propertyID = null, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            return Task.Factory.StartNew(() =>
            {
                var t = GetMyWorkCounts(propertyID);
                t.Wait();

                return t.Result.Sum(x => x.Value);
            }, cancelToken);
        }

        public Task<IDictionary<WoListType, int>> GetMyWorkCounts(int? propertyID = null, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            return Task<IDictionary<WoListType, int>>.Factory.StartNew(() =>
            {
                var dict = new Dictionary<WoListType, int>();

                var tasks = new List<Task>();

                var me = AppGlobal.User;
                // A null propertyID is sent as 0 to the permission lookup and to every count call.
                var p = coreRepository.GetPermissions(propertyID ?? 0);

                if (me.ShowTR && p.HasTR)
                {
                    tasks.Add(
                        trRepository.GetMyWorkCount(propertyID ?? 0, cancelToken)
                            .ContinueWith(x =>
                            {
                                // Continuations may finish on different threads at once, so each
                                // Add on the shared Dictionary takes its lock. x.Result rethrows
                                // if the count task failed, which faults this continuation.
                                lock (dict)
                                {
                                    dict.Add(WoListType.MyTrWork, x.Result);
                                }
                            })
                    );
                }

                if (me.ShowPM && p.HasPM)
                {
                    tasks.Add(
                        pmRepository.GetMyWorkCount(propertyID ?? 0, cancelToken)
                            .ContinueWith(x =>
                            {
                                lock (dict)
                                {
                                    dict.Add(WoListType.MyPmWork, x.Result);
                                }
                            })
                    );
                }

                // Inspections need four conditions: ShowPI, IsAvailablePI, the property's
                // HasInspections, and view access of at least Edit.
                if (me.ShowPI && me.IsAvailablePI && p.HasInspections && me.CanViewInspections >= FeatureAccessLevel.Edit)
                {
                    tasks.Add(
                        InspectionRepository.GetIssuedListCount(propertyID ?? 0, cancelToken)
                                            .ContinueWith(x =>
                                            {
                                                lock (dict)
                                                {
                                                    dict.Add(WoListType.MyPropertyInspections, x.Result);
                                                }
                                            })
                        );
                }

                // Blocks until every started count is in; if the token is cancelled, WaitAll
                // throws OperationCanceledException.
                if (tasks.Count > 0)
                    Task.WaitAll(tasks.ToArray(),cancelToken);

                return dict;
            }, cancelToken);
        }

        public Task<IDictionary<WoListType, int>> GetManagerCounts(int? propertyID = null, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            return Task<IDictionary<WoListType, int>>.Factory.StartNew(() =>
            {
                var dict = new Dictionary<WoListType, int>();

                // When offline, or when TR is not allowed, the result is an empty dictionary; only
                // the five TR categories are ever filled.
                if (AppGlobal.IsOnline())
                {
                    var me = AppGlobal.User;
                    var p = coreRepository.GetPermissions(propertyID ?? 0);


                    var showTR = me.ShowTR && p.HasTR;

                    if (showTR)
                    {
                        // A single continuation fills the dictionary, so no lock is taken, and
                        // Wait holds the outer task until the values are in.
                        RemoteFactory.Create<MobileService>().GetCounts(propertyID ?? 0).ContinueWith(x =>
                        {
                            dict.Add(WoListType.TrOutstanding, x.Result.TrOutstanding);
                            dict.Add(WoListType.TrScheduled, x.Result.TrScheduled);
                            dict.Add(WoListType.TrRequiresDispatch, x.Result.TrRequiresDispatch);
                            dict.Add(WoListType.TrEscalated, x.Result.TrEscalated);
                            dict.Add(WoListType.TrCompleted, x.Result.TrCompleted);
                        }, cancelToken).Wait();
                    }
                }

                return dict;
            }, cancelToken);
        }

        public Task<int> GetUnsynchronizedCount()
        {
            return Task.Factory.StartNew(() =>
            {
                var result = 0;
                // Reads the first row of each result set and moves on with NextResult; for
                // example, counts of 2, 1, 0 and 4 give 7.
                using (var conn = db.GetConnection(autoOpen: true))
                using (var reader = DataHelper.ExecuteReader(conn, SYNC_SQL))
                {
                    do
                    {
                        if (reader.Read())
                        {
                            result += reader.GetInt32(0);
                        }
                    } while (reader.NextResult());
                }
                return result;
            });
        }
    }
}
