/*
 * Declares job control on the server: starting, retrying and stopping jobs and sessions,
 * verification jobs by backup date and for one oib within a session, and editing, updating or
 * cloning backup jobs, with model values passed as object or untyped IEnumerable.
 */
using System;
using System.Collections;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// Job control, verification (Drv) jobs and job editing. Model values are passed as object.
    /// </summary>
    public interface IVbSrvJobManagementService
    {
        bool IsAvailable { get; }

        Guid StartJob(Guid jobId);

        void StopSession(Guid sessId);

        Guid StartFullBackupJob(Guid jobId);

        Guid RetryJob(Guid jobId);

        void StopJob(Guid jobId);

        void DisableJobSchedule(Guid jobId);

        Guid StartDrvJob(Guid jobId, DateTime backupDate);

        void StopDrvSession(Guid sessId, string reason);

        Guid StartDrvOib(Guid jobId, Guid sessId, Guid oibId, bool powerOffVmOnFail, bool troubleshootMode);

        void StopDrvOib(Guid taskSessId);

        bool WouldTheFailedJobBeRetried(Guid sessionId);

        object EditBackupJob(Guid jobId);

        void UpdateBackupJob(object jobInfo, IEnumerable sourceObjects);

        object GetBackupJobObjects(Guid jobId);

        /// <summary>
        /// Returns a bool for whether a next run was computed, with the time in the out value.
        /// </summary>
        bool TryToComputeNextJobRun(object options, object autoScheduleOptions, out DateTime nextRunTime);

        void CloneBackupJob(Guid jobId, object jobInfo);

        IEnumerable GetBackupRepositoriesInfo();

        IEnumerable GetJobs();
    }
}
