/*
 * Holds whether a submission's run succeeded and the exception that ended it early, or null when
 * none did.
 */
using System;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// How a submission's run ended.
    /// </summary>
    public class CSubmissionResult
    {
        private readonly bool _successful;
        private readonly Exception _earlyStop;

        public CSubmissionResult(bool successful, Exception earlyStop)
        {
            _successful = successful;
            _earlyStop = earlyStop;
        }
    }
}
