/*
 * Provides an MvvmCross trace sink whose Trace overloads discard every message, so trace calls
 * that are routed to it produce no output.
 */
using System;
using Cirrious.CrossCore.Platform;

namespace Mellatra.Android
{
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            try
            {
            }
            catch (FormatException) // avoid trace failures
            {
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }
}
