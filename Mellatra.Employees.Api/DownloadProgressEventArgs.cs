/*
 * Carries one progress snapshot for a file download; the setters are internal, so only this
 * assembly fills it and outside callers only read it.
 */
using System;

namespace Mellatra.Employees.Api
{
    public sealed class DownloadProgressEventArgs
    {
        public long BytesToReceive { get; internal set; }

        public long BytesReceived { get; internal set; }

        public int PercentComplete { get; internal set; }

        public double KbPerSecond { get; internal set; }

        public TimeSpan TimeRemaining { get; internal set; }

        public DateTime StartTimeUtc { get; internal set; }
    }
}
