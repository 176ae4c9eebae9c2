/*
 * Event data that carries the Guid of the submission whose task log changed.
 */
using System;

namespace OffhostValidationTools
{
    public sealed class TaskLogEventArgs : EventArgs
    {
        public readonly Guid Id;

        public TaskLogEventArgs(Guid id)
        {
            Id = id;
        }
    }
}
