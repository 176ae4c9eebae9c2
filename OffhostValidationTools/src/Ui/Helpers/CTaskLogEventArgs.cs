/*
 * Event data carrying a batch of task log updates, which the details page reads to add or refresh
 * log rows.
 */
using System;
using Cyleno.Backup.Interaction.Management;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class CTaskLogEventArgs : EventArgs
    {
        public readonly CTaskLogUpdates LogUpdates;

        public CTaskLogEventArgs(CTaskLogUpdates logUpdates)
        {
            LogUpdates = logUpdates;
        }
    }
}
