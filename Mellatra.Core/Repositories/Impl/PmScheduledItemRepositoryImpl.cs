/*
 * Keeps a local table of preventive-maintenance checklist items for work orders. It pulls the
 * items from the remote service into local storage and reads them back per work order in sequence
 * order. Updates change only each item's State column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;
using Query = Mellatra.Core.Sql.SqlSelectBuilder;

namespace Mellatra.Core.Repositories.Impl
{
    public class PmScheduledItemRepositoryImpl : AbstractOfflineRepository, IPmScheduledItemRepository
    {
        //sql to remove PM scheduled items
        private const string SQL_DELETE = "DELETE FROM PmScheduledItems WHERE PmScheduledItemID = @PmScheduledItemID";

        //sql to insert a PM scheduled item
        private const string SQL_INSERT = @"
INSERT INTO PmScheduledItems(
    PmScheduledItemID,
    WorkOrderID,
    Description,
    Location,
    Sequence,
    Type,
    State
)
VALUES (
    @PmScheduledItemID,
    @WorkOrderID,
    @Description,
    @Location,
    @Sequence,
    @Type,
    @State
)";

        public PmScheduledItemRepositoryImpl(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider)
            : base(databaseProvider, settingsProvider)
        { }

        public Task<IEnumerable<PmScheduledItem>> GetByWorkOrder(int workOrderID)
        {
            // The select gives the key column the ID alias and adds every column, ordered by
            // Sequence so the items come back in checklist order.
            return DataHelper.GetListAsync<PmScheduledItem>(
                Query.Create("PmScheduledItems s")
                    .Select("s.PmScheduledItemID as ID", "*")
                    .Eq("s.WorkOrderID", workOrderID)
                    .OrderBy("s.Sequence"));
        }

        public Task Update(params PmScheduledItem[] items)
        {
            return Task.Factory.StartNew(() =>
            {
                // With no items passed, the method returns without touching the database.
                if (items.IsEmpty())
                    return;

                // Each item is written as its own statement, and only State changes. An item whose
                // ID has no matching row updates nothing.
                foreach (var item in items)
                {
                    DataHelper.Execute(
                        SqlUpdateBuilder.Create("PmScheduledItems")
                            .Set("State", item.State)
                            .WhereEq("PmScheduledItemID", item.ID));
                }
            });
        }

        private void Delete(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_DELETE,
                DB.CreateParameter("@PmScheduledItemID", id));
        }

        /// <summary>
        /// Unlike the message repository, null strings are passed as they are rather than swapped
        /// for empty strings.
        /// </summary>
        private void Insert(PmScheduledItem item, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_INSERT,
                DB.CreateParameter("@PmScheduledItemID", item.ID),
                DB.CreateParameter("@WorkOrderID", item.WorkOrderID),
                DB.CreateParameter("@Description", item.Description),
                DB.CreateParameter("@Location", item.Location),
                DB.CreateParameter("@Sequence", item.Sequence),
                DB.CreateParameter("@Type", item.Type),
                DB.CreateParameter("@State", item.State));
        }


        public override TimeSpan SyncFrequency
        {
            get { return Constants.WO_PM_SYNC_TIME; }
        }

        /// <summary>
        /// Sync is offered only to users with ShowPM set.
        /// </summary>
        public override bool CanSync(ViewModels.UserInfo user, bool initialSync)
        {
            return user.ShowPM;
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback = null)
        {
            // This repeats the ShowPM check against the current global user, so a pull started
            // directly is also skipped for users without it.
            if (!AppGlobal.User.ShowPM)
                return;

            // Only insert and delete handlers are supplied; no update handler is passed to the
            // shared pull routine.
            ProcessPullResult(
                "HashPmScheduledItems",
                RemoteFactory.Create<PmScheduledItemService>().Sync,
                callback,
                Insert,
                delete: Delete);
        }
    }
}
