using System;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.ViewModels;

namespace Mellatra.Core
{
	public enum Module
	{
		None,
		TR,
		PM,
		Communication,
		Emergency,
		PI
	}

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
        MyPropertyInspections = 9
	}

    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5,
    }

    public enum DataSyncDirection
    {
        Incoming = 1,
        Outgoing = 2,
    }

	public enum SignOutReason
	{
		UserSignOut = 1,
		UpgradeRequired = 2,
		ServerInactivated = 3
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
