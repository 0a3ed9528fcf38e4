/*
 * Implements IMvxTrace by writing each message to Debug output as "tag:level:message". The
 * formatted overload falls back to an error trace when formatting fails.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore;

namespace Mellatra.Core
{
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            Debug.WriteLine(tag + ":" + level + ":" + message());
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            Debug.WriteLine(tag + ":" + level + ":" + message);
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            try
            {
                // Tag and level are joined into the format string before formatting, so braces in
                // either are read as placeholders. A mismatch raises FormatException.
                Debug.WriteLine(string.Format(tag + ":" + level + ":" + message, args));
            }
            catch (FormatException)
            {
                // Retries through this same overload with a fixed format. A null args array is
                // joined as an empty string.
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1} {2}", level, message, string.Join(", ", args ?? new object[0]));
            }
        }
    }
}
