using System;

namespace Cyleno.Backup.Interaction.Management
{
    /// <summary>
    /// One line of a task log. The records a log exports are copies, so a reader's copy doesn't change under it.
    /// </summary>
    public class CTaskLogRecord
    {
        public CTaskLogRecord(ulong ordinalId, ETaskLogRecordStatus status, string title, string description, DateTime startTime, DateTime updateTime)
        {
            OrdinalId = ordinalId;
            Status = status;
            Title = title;
            Description = description;
            StartTime = startTime;
            UpdateTime = updateTime;
        }

        /// <summary>
        /// Position of the record in its log, from 1.
        /// </summary>
        public ulong OrdinalId { get; private set; }

        public ETaskLogRecordStatus Status { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public DateTime StartTime { get; private set; }

        /// <summary>
        /// When the record last changed (its status, mostly).
        /// </summary>
        public DateTime UpdateTime { get; private set; }
    }
}
