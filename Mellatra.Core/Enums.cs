/*
 * Holds enumerations shared across modules, plus the ISystemServiceProvider interface for platform
 * services such as logging, network state, sync notices and sign-out. Several enums add alias
 * names that reuse an earlier member's value, so the aliases compare equal and convert to the same
 * integer. A switch cannot list two aliases of one value as separate cases, and ToString on such a
 * value may return either name.
 */
using System;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.ViewModels;

namespace Mellatra.Core
{
	/// <summary>
	/// Members up to VellevikFieldServices take the implicit values 0 to 7. Inserting a member
	/// mid-list shifts every later one, and the aliases below follow whatever values their targets
	/// then have.
	/// </summary>
	public enum Module
	{
		None,
		TR,
		PM,
		Communication,
		Emergency,
		PI,
		Contact,
		VellevikFieldServices,

		// Other names the screens use for the same modules
		TenantRequests = TR,
		Maintenance = TR,
		MaintenanceRequest = TR,
		ServiceRequest = TR,
		ServicesAndPM = TR,
		PreventiveMaintenance = PM,
		WorkOrder = PM,
		WO = PM,
		PropertyInspection = PI
	}

	/// <summary>
	/// The aliases map screen wording onto the nine list codes; for example, RouteList and PM both
	/// equal 2.
	/// </summary>
	public enum WoListType // Must match OfficeDB & EmployeeDB listcodes
	{
		MyTrWork = 1,
		MyPmWork = 2,
		TrOutstanding = 3,
		TrScheduled = 4,
		TrRequiresDispatch = 5,
		TrEscalated = 6,
		TrCompleted = 7,
		SearchTr = 8,
        MyPropertyInspections = 9,

		// Other names the screens use for the same lists
		MyTr = MyTrWork,
		MyTickets = MyTrWork,
		Assigned = MyTrWork,
		MyPm = MyPmWork,
		MyPms = MyPmWork,
		PM = MyPmWork,
		RouteList = MyPmWork,
		Open = TrOutstanding,
		Scheduled = TrScheduled,
		Completed = TrCompleted,
		Search = SearchTr,
		SearchResults = SearchTr,
		PropertyInspections = MyPropertyInspections
	}

    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5,
        Information = Info,
        Warning = Warn,
    }

    public enum DataSyncDirection
    {
        Incoming = 1,
        Outgoing = 2,
        Down = Incoming,
        Pull = Incoming,
    }

	public enum SignOutReason
	{
		UserSignOut = 1,
		UpgradeRequired = 2,
		ServerInactivated = 3,
		UserChoice = UserSignOut
	}

	public interface ISystemServiceProvider
    {
        IGeoDispatchService GeoDispatchService { get; }
		string DeviceInfo { get; }

        void Log(LogLevel level, string message, Exception ex = null);
        bool IsNetworkOnline();
        void NotifyDataSync(DataSyncEventArgs args);
        void OnSignOut(SignOutReason reason);
    }

}
