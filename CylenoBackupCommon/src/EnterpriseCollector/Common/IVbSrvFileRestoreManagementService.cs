/*
 * Most calls take the restore session Guid that OpenRestoreSession returns, and
 * CloseRestoreSession ends that session with a success flag and extra text.
 */
using System;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// File-level restore from restore points. Model values are passed as object.
    /// </summary>
    public interface IVbSrvFileRestoreManagementService
    {
        Guid OpenRestoreSession(object flrSpec);

        void CloseRestoreSession(Guid restoreSessionId, bool success, string additionalInfo);

        object Mount(Guid restoreSessionId, Guid leaseId, Guid oib);

        void Unmount(Guid restoreSessionId);

        /// <summary>
        /// Gives the agent's login, password and port through out values.
        /// </summary>
        void StartSrvAgent(Guid restoreSessionId, out string srvLogin, out string srvPwd, out int portNumber);

        void StopSrvAgent(Guid restoreSessionId);

        Guid StartFileLevelRestoreJob(object info);

        object GetRestoreJobInfo(Guid sessionId, long logUsn, long fileLogUsn);

        /// <summary>
        /// Reports the size through the out value besides returning whether the path exists.
        /// </summary>
        bool LocalPathExists(string path, bool isDir, out ulong size);

        bool IsVssCredsExists(Guid oibId, out string guestName);
    }
}
