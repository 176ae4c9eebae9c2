/*
 * Collects messages with a status into one CTaskLog, which callers read through TaskLog. Warnings
 * and successes take a composite format string and arguments, while failures log an exception's
 * message.
 */
using Cyleno.Backup.Core.Components.TasksFramework;
using Cyleno.Backup.Interaction.Management;

namespace OffhostValidationTools
{
    internal class CToolTaskLog
    {
        private readonly CTaskLog _taskLog;

        public CToolTaskLog()
        {
            _taskLog = new CTaskLog();
        }

        public CTaskLog TaskLog
        {
            get { return _taskLog; }
        }

        public void AddWarning(string title, params object[] args)
        {
            AppendMessage(ETaskLogRecordStatus.EWarning, title, args);
        }

        public void AddSucceeded(string title, params object[] args)
        {
            AppendMessage(ETaskLogRecordStatus.ESuccess, title, args);
        }

        public void AddFailed(System.Exception exc)
        {
            var message = exc.Message;
            // The exception message is an argument, not the format string, so braces in it stay
            // as they are.
            AppendMessage(ETaskLogRecordStatus.EFailed, "{0}", message);
        }

        /// <summary>
        /// Formats here with string.Format, so unbalanced braces in title throw FormatException;
        /// each record is appended with an empty third argument.
        /// </summary>
        private void AppendMessage(ETaskLogRecordStatus status, string title, params object[] args)
        {
            string message = string.Format(title, args);
            _taskLog.AppendMessage(status, message, string.Empty);
        }
    }
}
