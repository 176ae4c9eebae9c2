/*
 * Event data that hands a CSubmissionResult to subscribers; the readonly field is set once in the
 * constructor.
 */
using System;
using Cyleno.Backup.Common;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class CSubmissionEventArgs : EventArgs
    {
        public readonly CSubmissionResult Result;

        public CSubmissionEventArgs(CSubmissionResult result)
        {
            Result = result;
        }
    }
}
