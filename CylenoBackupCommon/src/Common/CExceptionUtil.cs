using System;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Helpers for exceptions that are traced on their way up.
    /// </summary>
    public static class CExceptionUtil
    {
        /// <summary>
        /// Logs the exception with a note of where it passed; the caller then rethrows it.
        /// </summary>
        public static void RegenTraceExc(Exception ex, string format, params object[] args)
        {
            Log.Exception(ex, format, args);
        }

        /// <summary>
        /// The exception that started the chain.
        /// </summary>
        public static Exception GetFirstChanceExc(Exception ex)
        {
            return ex.GetBaseException();
        }
    }
}
