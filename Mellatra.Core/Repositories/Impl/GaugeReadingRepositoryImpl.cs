/*
 * Keeps gauge readings for preventive-maintenance work orders in a local GaugeReadings table. The
 * base class's pull sync fills that table with insert and delete only. A user's edit writes the
 * new value and the time it was taken straight into the local row. Reading history for a gauge and
 * the gauges of a piece of equipment come from the server and are not stored here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Client.Shared;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Sql;

namespace Mellatra.Core.Repositories.Impl
{
	public class GaugeReadingRepositoryImpl : AbstractOfflineRepository, IGaugeReadingRepository
	{
		private const string SQL_DELETE = "DELETE FROM GaugeReadings WHERE GaugeReadingID = @GaugeReadingID";
		
		private const string SQL_INSERT = @"
INSERT INTO GaugeReadings(
    GaugeId,
    GaugeReadingID,
    WorkOrderID,
    GaugeTitle,
    UnitName,
    UnitAbbreviation,
    MinValue,
    MaxValue,
    DateReadingTaken,
    Value
)
VALUES (
    @GaugeId,
    @GaugeReadingID,
    @WorkOrderID,
    @GaugeTitle,
    @UnitName,
    @UnitAbbreviation,
    @MinValue,
    @MaxValue,
    @DateReadingTaken,
    @Value
)";

		public GaugeReadingRepositoryImpl(
			Infrastructure.IDatabaseProvider databaseProvider,
			Infrastructure.ISettingsProvider settingsProvider)
			: base(databaseProvider, settingsProvider)
		{
		}

		public Task<IEnumerable<GaugeReading>> GetByWorkOrder(int workOrderID)
		{
			// Selecting "*" alongside the ID alias fills both ID and the other columns; rows are
			// ordered by gauge title.
			return DataHelper.GetListAsync<GaugeReading>(
				SqlSelectBuilder.Create("GaugeReadings gr")
					.Select("gr.GaugeReadingID as ID", "*")
					.OrderBy("gr.GaugeTitle")
					.Eq("gr.WorkOrderID", workOrderID));
		}

		public Task<IEnumerable<GaugeReading>> GetReadingsByGuageId(int guageId)
		{
			// Runs the remote call on a task-factory thread and waits for it there, with no local
			// fallback.
			return Task<IEnumerable<GaugeReading>>.Factory.StartNew(() =>
				RemoteFactory.Create<GaugeReadingService>().GetReadingsbyGuageId(guageId).WaitResult());
		}

		public Task<IEnumerable<GaugeReading>> GetGaugesForEquipment(int equipmentId)
		{
			return Task<IEnumerable<GaugeReading>>.Factory.StartNew(new Func<IEnumerable<GaugeReading>>(() =>
				RemoteFactory.Create<EquipmentService>().GetGaugesForEquipment(equipmentId).WaitResult()));
		}

		/// <summary>
		/// A reading with no value passes validation, and its null is written.
		/// </summary>
		public Task<SaveResult> Update(GaugeReading reading)
		{
			return Task<SaveResult>.Factory.StartNew(() =>
			{
				var result = new SaveResult(reading);
				// The limit counts the characters of the value as text, including any sign or
				// decimal point. For example, 123456789 (9 characters) passes, while 1234567890
				// and -12345.678 (10 characters) fail.
				if (reading.Value.HasValue 
					&& reading.Value.Value.ToString().Length > 9)
					result.AddInvalid("Reading", AppGlobal.Resources.GetString("Gauge_reading_validation") );

				if (result.IsValid)
				{
					// Only Value and DateReadingTaken change; the timestamp is the device's local
					// time when the update is saved.
					DataHelper.Execute(
						SqlUpdateBuilder.Create("GaugeReadings")
							.Set("Value", reading.Value)
							.Set("DateReadingTaken", DateTime.Now)
							.WhereEq("GaugeReadingID", reading.ID), true);
				}

				return result;
			});
		}

		private void Insert(GaugeReading r, IDbConnection conn)
		{
			DataHelper.ExecuteNonQuery(conn, SQL_INSERT,
				DB.CreateParameter("@GaugeId", r.GaugeId),
				DB.CreateParameter("@GaugeReadingID", r.ID),
				DB.CreateParameter("@WorkOrderID", r.WorkOrderID),
				DB.CreateParameter("@GaugeTitle", r.GaugeTitle),
				DB.CreateParameter("@UnitName", r.UnitName),
				DB.CreateParameter("@UnitAbbreviation", r.UnitAbbreviation),
				DB.CreateParameter("@MinValue", r.MinValue),
				DB.CreateParameter("@MaxValue", r.MaxValue),
				DB.CreateParameter("@DateReadingTaken", r.DateReadingTaken),
				DB.CreateParameter("@Value", r.Value)
			);
		}

		private void Delete(int id, IDbConnection conn)
		{
			DataHelper.ExecuteNonQuery(conn, SQL_DELETE,
				DB.CreateParameter("@GaugeReadingID", id)
			);
		}

		public override TimeSpan SyncFrequency
		{
			get { return Constants.WO_PM_SYNC_TIME; }
		}

		public override bool CanSync(ViewModels.UserInfo user, bool initialSync)
		{
			return user.ShowPM;
		}

		public override void ProcessPull(Action<DataSyncEventArgs> callback)
		{
			// Update is null, so the pull only inserts and deletes readings and never rewrites a
			// local row in place.
			ProcessPullResult<GaugeReading>("HashGaugeReadings",
				RemoteFactory.Create<GaugeReadingService>().Sync, callback, Insert, null, Delete);
		}
	}
}
