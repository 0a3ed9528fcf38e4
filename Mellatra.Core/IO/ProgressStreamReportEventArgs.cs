using System;

namespace Mellatra.Core.IO
{
    /// <summary>
    /// Bytes moved by one read of a <see cref="ProgressStream"/> and the stream's length (-1 when unknown).
    /// </summary>
    public class ProgressStreamReportEventArgs : EventArgs
    {
        /// <summary>
        /// BytesMoved is one read's count, not a running total. Callers that want a total must add
        /// the values up.
        /// </summary>
        public ProgressStreamReportEventArgs(int bytesMoved, long length)
        {
            BytesMoved = bytesMoved;
            Length = length;
        }

        public int BytesMoved { get; private set; }
        public long Length { get; private set; }
    }
}
