using System;
using System.Diagnostics;

namespace RenriNix.Desktop.Infrastructure
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the trace listeners (the debug output by default); the caller goes on.
        /// </summary>
        public static void HandleException(this Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
