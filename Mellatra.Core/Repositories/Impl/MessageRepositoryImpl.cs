/*
 * Keeps messages attached to work orders in step between the device's local database and the
 * remote message service. Reads go to the service when a work order is not held locally and the
 * app is online, and to the local tables otherwise. Sending validates the message, then saves it
 * remotely when online or locally under an offline identifier when not. ProcessPush later uploads
 * those offline rows and deletes each one once the server accepts it, and ProcessPull refreshes
 * the local table through the shared pull routine using this class's Insert, Update and Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using Serilog;
using Serilog.Context;
using SerilogTimings.Extensions;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using Query = Mellatra.Core.Sql.SqlSelectBuilder;

namespace Mellatra.Core.Repositories.Impl
{
    using Message = Mellatra.Employees.Api.Models.Message;

    public class MessageRepositoryImpl : AbstractOfflineRepository, IMessageRepository
    {
        private readonly ICoreRepository coreRepository;

        private const string SQL_INSERT = @"
INSERT INTO Messages(
    MessageID,
    EmployeeFromID,
    WorkOrderID,
    RequestID,
    Subject,
    Body,
    FromAddress,
    ToAddress,
    ContactID,
    ContactName,
    DateReceived,
    DateSent
)
VALUES (
    @MessageID,
    @EmployeeFromID,
    @WorkOrderID,
    @RequestID,
    @Subject,
    @Body,
    @FromAddress,
    @ToAddress,
    @ContactID,
    @ContactName,
    @DateReceived,
    @DateSent
)";

        private const string SQL_UPDATE = @"
UPDATE Messages SET    
    EmployeeFromID = @EmployeeFromID,
    WorkOrderID = @WorkOrderID,
    RequestID = @RequestID,
    Subject = @Subject,
    Body = @Body,
    FromAddress = @FromAddress,
    ToAddress = @ToAddress,
    ContactID = @ContactID,
    ContactName = @ContactName,
    DateReceived = @DateReceived,
    DateSent = @DateSent
WHERE MessageID = @MessageID";

        /// <summary>
        /// The join matches a message either by its own work order or by a request shared with the
        /// work order. The RequestID &gt; 0 guard stops a message with RequestID 0 from matching
        /// every work order whose RequestID is also 0.
        /// </summary>
        private const string SQL_SELECT_BYWO = @"
SELECT
    m.MessageID AS ID,
    m.Subject,
    m.Body,
    m.WorkOrderID,
    m.RequestID,
    m.FromAddress,
    m.ToAddress,
    m.EmployeeFromID,
    e.FirstName AS EmployeeFromFirstName,
    e.LastName AS EmployeeFromLastName,
    m.ContactID,
    m.ContactName,
    m.DateReceived,
    m.DateSent
FROM
    Messages m
LEFT JOIN Employees e ON m.EmployeeFromID = e.EmployeeID
INNER JOIN WorkOrderTr wo ON (m.WorkOrderID = wo.WorkOrderID OR (m.RequestID > 0 AND m.RequestID = wo.RequestID))
WHERE wo.WorkOrderID = @WorkOrderID
ORDER BY m.DateSent DESC";

        public MessageRepositoryImpl(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider, ICoreRepository coreRepository)
            : base(databaseProvider, settingsProvider)
        {
            this.coreRepository = coreRepository;
        }

        public Task<IEnumerable<Message>> GetByWorkOrder(int workOrderID)
        {
            // A non-local work order is read from the service only when online. Offline, it falls
            // through to the local query, which returns only what is already stored.
            if (!coreRepository.IsTrWorkOrderLocal(workOrderID) && AppGlobal.IsOnline())
            {
                var msgService = RemoteFactory.Create<MessageService>();
                return msgService.GetByWorkOrderAsync(workOrderID, null);
            }
            else
                return DataHelper.GetListAsync<Message>(
                    DB,
                    SQL_SELECT_BYWO,
                    DB.CreateParameter("@WorkOrderID", workOrderID));
        }

        public Task<SaveResult> Send(Message message)
        {
            // Validation and persistence run on a background task, so the remote call and the
            // local write do not block the caller.
            return Task.Factory.StartNew(() =>
            {
                using (Log.BeginTimedOperation($"Send WoID={message.WorkOrderID} Online={AppGlobal.IsOnline()}"))
                {
                    var result = new SaveResult(message);

                    // A missing work order and a non-local work order while offline both report on
                    // the same WorkOrderID field. The two checks are exclusive, so one result
                    // never gets both.
                    if (message.WorkOrderID == 0)
                    {
                        result.AddInvalid("WorkOrderID", AppGlobal.Resources.GetString("no_workorderID_passed"));
                    }
                    else if (!coreRepository.IsTrWorkOrderLocal(message.WorkOrderID) && !AppGlobal.IsOnline())
                    {
                        result.AddInvalid("WorkOrderID", AppGlobal.Resources.GetString("Send_message_offline_error"));
                    }

                    // An empty subject skips the body checks, so a message with neither subject
                    // nor body reports only the subject.
                    if (message.Subject.IsEmpty())
                    {
                        result.AddInvalid("Subject", AppGlobal.Resources.GetString("Subject_save_result_validation"));
                    }
                    else if (message.Body.IsEmpty())
                    {
                        result.AddInvalid("Body", AppGlobal.Resources.GetString("You_Must_enter_a_message"));
                    }
                    else if (message.Body.Length > 6500)
                    {
                        result.AddInvalid("Body", AppGlobal.Resources.GetString("Message_max_legth_validation"));
                    }

                    // This check stands apart from the empty-subject chain and guards against
                    // null, so an over-long subject is reported even when the body also failed.
                    if (message.Subject != null && message.Subject.Length > 512)
                    {
                        result.AddInvalid("Subject", AppGlobal.Resources.GetString("Subject_max_length_validation"));
                    }

                    // Nothing is written unless every check passed.
                    if (result.IsValid)
                    {
                        //if the user isn't connected persist it local
                        if (!AppGlobal.IsOnline())
                        {
                            PersistLocal(message);
                        }
                        else
                        {
                            var serverResult = PersistRemote(message);
                            if (serverResult.Success)
                            {
                                // After a successful remote save, a pull brings the server's copy
                                // of the message into the local database.
                                ProcessPull();
                            }
                            else
                            {
                                Log.Error("Send Failed WoID={WorkOrderId} {Errors}", message.WorkOrderID, serverResult.Errors);
                                // The server's errors replace the locally built result. That
                                // result was valid, so the caller sees only the server's failure.
                                result = serverResult.ToCoreResult(message);
                            }
                        }
                    }
                    return result;
                }
            });
        }

        private void PersistLocal(Message message)
        {
            // The identifier, sender and timestamps are set inside the unit of work, just before
            // the insert that uses them.
            DataHelper.UnitOfWork(DB, x =>
            {
                // ProcessPush selects only rows whose MessageID is below zero. A message saved
                // here reaches the server only if this identifier falls in that range.
                message.ID = coreRepository.GetNextOfflineIdentifier();
                message.EmployeeFromID = AppGlobal.User.EmployeeID;
                message.ContactID = 0;
                message.DateReceived = DateTime.Now;
                message.DateSent = DateTime.Now;
                Insert(message, x);
            }, IsolationLevel.ReadCommitted);
        }

        private void Insert(Message message, IDbConnection connection)
        {
            // Null strings other than Body are stored as empty strings. Send rejects an empty body
            // before any insert.
            DataHelper.ExecuteNonQuery(
                connection,
                SQL_INSERT,
                DB.CreateParameter("@MessageID", message.ID),
                DB.CreateParameter("@EmployeeFromID", message.EmployeeFromID),
                DB.CreateParameter("@WorkOrderID", message.WorkOrderID),
                DB.CreateParameter("@RequestID", message.RequestID),
                DB.CreateParameter("@Subject", message.Subject ?? string.Empty),
                DB.CreateParameter("@Body", message.Body),
                DB.CreateParameter("@FromAddress", message.FromAddress ?? string.Empty),
                DB.CreateParameter("@ToAddress", message.ToAddress ?? string.Empty),
                DB.CreateParameter("@ContactID", message.ContactID),
                DB.CreateParameter("@ContactName", message.ContactName ?? string.Empty),
                DB.CreateParameter("@DateReceived", message.DateReceived),
                DB.CreateParameter("@DateSent", message.DateSent));
        }

        private void Update(Message message, IDbConnection connection)
        {
            DataHelper.ExecuteNonQuery(
                connection,
                SQL_UPDATE,
                DB.CreateParameter("@MessageID", message.ID),
                DB.CreateParameter("@EmployeeFromID", message.EmployeeFromID),
                DB.CreateParameter("@WorkOrderID", message.WorkOrderID),
                DB.CreateParameter("@RequestID", message.RequestID),
                DB.CreateParameter("@Subject", message.Subject ?? string.Empty),
                DB.CreateParameter("@Body", message.Body),
                DB.CreateParameter("@FromAddress", message.FromAddress ?? string.Empty),
                DB.CreateParameter("@ToAddress", message.ToAddress ?? string.Empty),
                DB.CreateParameter("@ContactID", message.ContactID),
                DB.CreateParameter("@ContactName", message.ContactName ?? string.Empty),
                DB.CreateParameter("@DateReceived", message.DateReceived),
                DB.CreateParameter("@DateSent", message.DateSent));
        }

        private void Delete(int messageID, IDbConnection connection)
        {
            DataHelper.ExecuteNonQuery(
                connection,
                "DELETE FROM Messages WHERE MessageID = @MessageID",
                DB.CreateParameter("@MessageID", messageID));
        }

        private Mellatra.Employees.Api.Models.SaveResult PersistRemote(Message message)
        {
            var client = RemoteFactory.Create<MessageService>();
            return client.Create(message);
        }

        /// <summary>
        /// The sync interval is shared with work orders.
        /// </summary>
        public override TimeSpan SyncFrequency
        {
            get { return Constants.WO_SYNC_TIME; }
        }

        public override bool CanSync(ViewModels.UserInfo user, bool initialSync)
        {
            // Message sync only runs for users with ShowTR set.
            return user.ShowTR;
        }

        public override void ProcessPush(Action<DataSyncEventArgs> callback = null)
        {
            // Only rows with a negative MessageID are pushed. Those are the offline-created
            // messages, while pulled rows keep their server identifiers.
            var records = DataHelper.GetList<Message>(
                DB,
                @"SELECT MessageID as ID, EmployeeFromID, WorkOrderID, RequestID, Subject, Body, FromAddress, ToAddress, ContactID, ContactName, DateSent, DateReceived FROM messages WHERE MessageID < 0");

            int records_pushed = 0;
            // If SyncMessageToServer throws, Each is left at once. The remaining records stay
            // unsent and the callback is not invoked for this run.
            records.Each(x => SyncMessageToServer(x, ref records_pushed));
            callback?.Invoke(new DataSyncEventArgs { ObjectType = typeof(Message), Direction = DataSyncDirection.Outgoing, Sent = records_pushed });
        }

        private void SyncMessageToServer(Message message, ref int success)
        {
            // When the operation is disposed without Complete, SerilogTimings records it as
            // abandoned. That marks the failure paths below.
            using (var operation = Log.BeginOperation("SyncMessageToServer ID={MessageId} WoID={WorkOrderId}", message.ID, message.WorkOrderID))
            {
                try
                {
                    var result = PersistRemote(message);
                    if (result.Success)
                    {
                        success++;
                    }
                    else
                    {
                        Log.Error("SyncMessageToServer Failed ID={MessageId} WoID={WorkOrderId} {Errors}", message.ID, message.WorkOrderID, result.Errors);
                        // Throwing here skips the local delete, so a rejected message stays queued
                        // for the next push.
                        throw new ArgumentException($"Message {message.ID} could not be saved to the server");
                    }

                    // The local row is deleted only after the server accepted the message. A crash
                    // in between can leave it to be pushed again.
                    using (var conn = DB.GetConnection(true))
                    {
                        Delete(message.ID, conn);
                    }

                    operation.Complete();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "SyncMessageToServer Failed ID={MessageId} WoID={WorkOrderId}", message.ID, message.WorkOrderID);
                    // The exception is rethrown after logging so ProcessPush stops rather than
                    // counting the message as sent.
                    throw;
                }
            }
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback = null)
        {
            using (Log.BeginOperation("MessageRepository.ProcessPull"))
            {
                // The hash key, the service's Sync call and this class's row handlers are passed
                // to the shared pull routine. That routine decides which handler runs for each
                // record.
                ProcessPullResult(
                    "HashMessages",
                    RemoteFactory.Create<MessageService>().Sync,
                    callback,
                    Insert,
                    Update,
                    Delete);
            }
        }
    }
}
