/*
 * Forwards every stream operation to a wrapped stream, and on each read that returns data raises
 * BytesRead with the byte count and the stream's length. Writes, seeks and flushes are forwarded
 * without any report.
 */
using System;
using System.IO;

namespace Mellatra.Core.IO
{
    /// <summary>
    /// Wraps a stream and reports every read with the bytes moved.
    /// </summary>
    public class ProgressStream : Stream
    {
        private readonly Stream innerStream;

        public event EventHandler<ProgressStreamReportEventArgs> BytesRead;

        public ProgressStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            // The wrapper owns the inner stream: disposing it disposes the wrapped one too.
            innerStream = stream;
        }

        public override bool CanRead { get { return innerStream.CanRead; } }
        public override bool CanSeek { get { return innerStream.CanSeek; } }
        public override bool CanWrite { get { return innerStream.CanWrite; } }
        public override long Length { get { return innerStream.Length; } }

        public override long Position
        {
            get { return innerStream.Position; }
            set { innerStream.Position = value; }
        }

        public override void Flush()
        {
            innerStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = innerStream.Read(buffer, offset, count);
            // The report comes after the read, so a handler sees the data already in the buffer; a
            // read at end of stream returns 0 and is not reported.
            Report(BytesRead, read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            innerStream.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return innerStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            innerStream.SetLength(value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                innerStream.Dispose();
            base.Dispose(disposing);
        }

        private void Report(EventHandler<ProgressStreamReportEventArgs> handler, int bytesMoved)
        {
            // Nothing is raised without a subscriber or when no bytes moved.
            if (handler == null || bytesMoved <= 0)
                return;
            // The length is read on each report; a stream that cannot seek reports -1, so a
            // handler cannot work out a percentage from it.
            long length = innerStream.CanSeek ? innerStream.Length : -1;
            handler(this, new ProgressStreamReportEventArgs(bytesMoved, length));
        }
    }
}
