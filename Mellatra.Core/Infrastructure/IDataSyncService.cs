/*
 * Declares a background data sync service. It reports progress through DataSync and signals
 * finished runs through RunCompleted. It can be paused and resumed. It also offers a cancellable
 * initial sync that reports each step to a callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Infrastructure
{
    public interface IDataSyncService
    {
        bool IsRunning { get; }
        event EventHandler<DataSyncEventArgs> DataSync;
        event EventHandler<bool> RunCompleted;
        Task<bool> WaitForRunCompletionAsync();
        void ClearLastSync(string category);
        void Run();
		void Pause();
		void Resume();
        bool IntialSyncRunning { get; }
        Task InitialDataSync(Action<DataSyncEventArgs> onProcess, CancellationToken token = default(CancellationToken));
        void ForcePush();
    }
}
