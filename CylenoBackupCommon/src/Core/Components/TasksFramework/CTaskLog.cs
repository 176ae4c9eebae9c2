using System;
using System.Collections.Generic;
using Cyleno.Backup.Interaction.Management;

namespace Cyleno.Backup.Core.Components.TasksFramework
{
    /// <summary>
    /// The log of a running task: records that are appended and then may change their status. Every change
    /// takes the next update sequence number (USN), so a reader can fetch only what changed since its last read.
    /// Thread-safe; <see cref="OnTaskLogUpdate"/> is raised on the thread that made the change.
    /// </summary>
    public class CTaskLog
    {
        private readonly object _lock = new object();
        private readonly List<CTaskLogRecord> _records = new List<CTaskLogRecord>();
        private readonly List<ulong> _recordUsns = new List<ulong>();
        private ulong _usn;

        public event EventHandler OnTaskLogUpdate;

        /// <summary>
        /// Adds a record and returns its ordinal id.
        /// </summary>
        public ulong AppendMessage(ETaskLogRecordStatus status, string title, string description)
        {
            ulong id;
            lock (_lock)
            {
                DateTime now = DateTime.Now;
                id = (ulong)_records.Count + 1;
                _records.Add(new CTaskLogRecord(id, status, title, description, now, now));
                _recordUsns.Add(++_usn);
            }
            RaiseUpdate();
            return id;
        }

        /// <summary>
        /// Sets a record's status and description; its start time and title stay.
        /// </summary>
        internal void UpdateRecord(ulong ordinalId, ETaskLogRecordStatus status, string description)
        {
            lock (_lock)
            {
                int index = (int)ordinalId - 1;
                CTaskLogRecord old = _records[index];
                _records[index] = new CTaskLogRecord(ordinalId, status, old.Title, description, old.StartTime, DateTime.Now);
                _recordUsns[index] = ++_usn;
            }
            RaiseUpdate();
        }

        /// <summary>
        /// The records changed after <paramref name="usn"/> (0 gives all), in ordinal order.
        /// </summary>
        public CTaskLogUpdates ExportUpdates(ulong usn)
        {
            lock (_lock)
            {
                List<CTaskLogRecord> updated = new List<CTaskLogRecord>();
                for (int i = 0; i < _records.Count; i++)
                    if (_recordUsns[i] > usn)
                        updated.Add(_records[i]);
                return new CTaskLogUpdates(updated.ToArray(), _usn);
            }
        }

        private void RaiseUpdate()
        {
            EventHandler handler = OnTaskLogUpdate;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
