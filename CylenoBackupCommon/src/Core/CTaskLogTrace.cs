using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core.Components.TasksFramework;
using Cyleno.Backup.Interaction.Management;

namespace Cyleno.Backup.Core
{
    /// <summary>
    /// One step of a task shown in its log: the record is added in progress and then turned to success,
    /// warning or failure. A warning or failure is not undone by a later <see cref="Ok"/>; a step still in
    /// progress when disposed ends as success.
    /// </summary>
    public class CTaskLogTrace : IDisposable
    {
        private readonly CTaskLog _taskLog;
        private readonly ulong _recordId;
        private ETaskLogRecordStatus _status = ETaskLogRecordStatus.EInProgress;

        public CTaskLogTrace(CTaskLog taskLog, string format, params object[] args)
        {
            _taskLog = taskLog;
            _recordId = taskLog.AppendMessage(_status, format.FormatSafeObjects(args), string.Empty);
        }

        public void Ok()
        {
            if (_status == ETaskLogRecordStatus.EInProgress)
                Set(ETaskLogRecordStatus.ESuccess, string.Empty);
        }

        public void Warning(string message)
        {
            if (_status != ETaskLogRecordStatus.EFailed)
                Set(ETaskLogRecordStatus.EWarning, message);
        }

        public void Fail(Exception ex)
        {
            Set(ETaskLogRecordStatus.EFailed, ex.Message);
        }

        public void Dispose()
        {
            Ok();
        }

        private void Set(ETaskLogRecordStatus status, string description)
        {
            _status = status;
            _taskLog.UpdateRecord(_recordId, status, description);
        }
    }
}
