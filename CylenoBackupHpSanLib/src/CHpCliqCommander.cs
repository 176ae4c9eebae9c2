/*
 * Sends CLIQ commands to the SAN over SSH and turns the XML replies into group, cluster, volume,
 * snapshot, server and job objects. Every call goes through one CHpCliqInvoker, which is built and
 * connected inside Connect. Queries use RunCmdWithRetry, so each gets two attempts. Commands that
 * change state use RunCmd, so each is sent once. Each user-supplied value passes through EscapeArg
 * before it is put inside the double-quoted arguments of a command. The "Recursive" methods first
 * fetch a parent object. They then issue one more command for each child to refresh it in place.
 */
using System;
using Cyleno.Backup.Common;
using System.Diagnostics;

namespace Cyleno.Backup.HpSanLib
{
    public class CHpCliqCommander : IDisposable
    {
        private const int DEFAULT_COMMAND_TIMEOUT = 30000;
        private const int DEFAULT_CONNECTION_TIMEOUT = 30000;
        private const int DEFAULT_CONNECTION_PORT = 16022;

        public int CommandTimeout
        {
            get
            {
                return _commandTimeout;
            }

            set
            {
                _commandTimeout = value;
            }
        }

        #region Connect/Disconnect
        /// <summary>
        /// The constructor is private, so instances come only from the Connect overloads. The
        /// invoker connects at once and throws if no endpoint answers, so a commander that exists
        /// has already reached one endpoint.
        /// </summary>
        private CHpCliqCommander(string[] connPoints, string login, string pwd, LogLevels logLevel)
        {
            _cliqSshInvoker = new CHpCliqInvoker(connPoints, DEFAULT_CONNECTION_PORT, DEFAULT_CONNECTION_TIMEOUT, login, pwd, logLevel);
        }

        static public CHpCliqCommander Connect(string connPoint, string login, string pwd)
        {
            // A single address is wrapped in a one-element array, so the invoker has exactly one
            // endpoint to try.
            string[] connPoints = new string[1] { connPoint };
            return new CHpCliqCommander(connPoints, login, pwd, LogLevels.Standard);
        }

        static public CHpCliqCommander Connect(string[] connPoints, string login, string pwd)
        {
            return new CHpCliqCommander(connPoints, login, pwd, LogLevels.Standard);
        }

        static public CHpCliqCommander Connect(string[] connPoints, string login, string pwd, LogLevels logLevel)
        {
            return new CHpCliqCommander(connPoints, login, pwd, logLevel);
        }

        /// <summary>
        /// Drops the current session and tries each endpoint again in its original order. It throws
        /// if none of them connects.
        /// </summary>
        public void ReConnect()
        {
            _cliqSshInvoker.ReconnectAll();
        }

        public void Dispose()
        {
            _cliqSshInvoker.Dispose();
        }
        #endregion

        #region API
        public CHpGroupInfo GetGroupInfo()
        {
            string cmdText = "getGroupInfo";
            // No CheckExc here, unlike GetClusterInfo. The CHpGroupInfo constructor receives the
            // raw response container.
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);

            return new CHpGroupInfo(resp);
        }

        /// <summary>
        /// The clusters and volumes are refreshed in place, and the group that holds them is returned.
        /// </summary>
        public CHpGroupInfo GetGroupInfoRecursive()
        {
            // The cost grows with the data: one command for the group, plus one per cluster and
            // one per volume. For example, 2 clusters with 3 volumes each need 1 + 2 + 6 = 9 round
            // trips.
            string cmdText = "getGroupInfo searchDepth=2";
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
            CHpGroupInfo group = new CHpGroupInfo(resp);

            foreach (CHpClusterInfo cluster in group.Clusters)
            {
                // The cluster is refreshed before its Volumes are enumerated, so the volume loop
                // walks the list from the refreshed cluster node.
                UpdateClusterInfoEx(cluster);

                foreach (CHpVolumeInfo vol in cluster.Volumes)
                    UpdateVolumeInfoEx(vol);
            }

            return group;
        }

        public CHpClusterInfo GetClusterInfo(string clusterName)
        {
            string cmdText = String.Format("getClusterInfo clusterName=\"{0}\"", EscapeArg(clusterName));
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
            resp.CheckExc();

            // Only the first "cluster" child of the response is used.
            return new CHpClusterInfo(CXmlHelper.GetFirstChildNodeByName(resp.ResponseNode, "cluster"));
        }

        public CHpClusterInfo GetClusterInfoRecursive(string clusterName)
        {
            string cmdText = String.Format("getClusterInfo clusterName=\"{0}\" searchDepth=2", EscapeArg(clusterName));
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
            resp.CheckExc();

            CHpClusterInfo cluster = new CHpClusterInfo(CXmlHelper.GetFirstChildNodeByName(resp.ResponseNode, "cluster"));

            foreach (CHpVolumeInfo vol in cluster.Volumes)
                UpdateVolumeInfoEx(vol);

            return cluster;
        }

        public CHpVolumeInfo GetVolumeInfo(string volumeName, string clusterName)
        {
            string cmdText = String.Format("getVolumeInfo volumeName=\"{0}\"", EscapeArg(volumeName));
            // Two commands are sent in sequence. The volume is fetched by name only. Then
            // clusterName is resolved with a separate getClusterInfo call, and its result is
            // attached to the volume.
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
            resp.CheckExc();

            return new CHpVolumeInfo(
                CXmlHelper.GetFirstChildNodeByName(resp.ResponseNode, "volume"), 
                GetClusterInfo(clusterName));
        }

        public CHpSnapshotInfo GetSnapshotInfo(string snapshotName, string clusterName)
        {
            string cmdText = String.Format("getSnapshotInfo snapshotName=\"{0}\"", EscapeArg(snapshotName));
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
            resp.CheckExc();

            return new CHpSnapshotInfo(
                CXmlHelper.GetFirstChildNodeByName(resp.ResponseNode, "snapshot"),
                GetClusterInfo(clusterName));
        }

        /// <summary>
        /// DebuggerStepThrough keeps the debugger from stepping into this method. A missing
        /// snapshot is reported here through an expected exception.
        /// </summary>
        [DebuggerStepThrough]
        public bool IsSnapshotExistAndNotDeleting(string snapshotName)
        {
            try
            {
                // verbose=0 and searchDepth=1 ask for a short reply. Only the snapshot's Deleting
                // flag is read from it.
                string cmdText = String.Format("getSnapshotInfo snapshotName=\"{0}\" verbose=0 searchDepth=1", EscapeArg(snapshotName));
                CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
                resp.CheckExc();

                // A null cluster is passed, because only Deleting is needed.
                CHpSnapshotInfo snapInfo = new CHpSnapshotInfo(
                    CXmlHelper.GetFirstChildNodeByName(resp.ResponseNode, "snapshot"),
                    null);

                Log.Message("[HpSan] Snapshot: '{0}' deleting status: '{1}'.", snapshotName, snapInfo.Deleting);

                return !snapInfo.Deleting;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "Failed to get snapshot '{0}' info.", snapshotName);

                CHpCliqException cliqExc = ex as CHpCliqException;
                // Only a CliqObjectNotFound error gives false. Any other failure, such as a
                // timeout or a lost connection, falls through and is reported as true.
                if ((null != cliqExc) && (cliqExc.ErrorCode == EHpCliqErrorCode.CliqObjectNotFound))
                {
                    return false;
                }
            }

            // Reached only when an exception other than object-not-found was caught.
            return true;
        }

        [DebuggerStepThrough]
        public bool IsSnapshotExist(string snapshotName)
        {
            try
            {
                string cmdText = String.Format("getSnapshotInfo snapshotName=\"{0}\" verbose=0 searchDepth=1", EscapeArg(snapshotName));
                CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
                // Because RunCmdWithRetry retries on any exception, a missing snapshot costs two
                // attempts, with a disconnect and reconnect between them. The not-found error of
                // the second attempt is the one caught below.
                resp.CheckExc();

                return true;
            }
            catch (Exception ex)
            {
                CHpCliqException cliqExc = ex as CHpCliqException;
                // As in IsSnapshotExistAndNotDeleting, only the not-found code gives false. Every
                // other error gives true.
                if ((null != cliqExc) && (cliqExc.ErrorCode == EHpCliqErrorCode.CliqObjectNotFound))
                {
                    return false;
                }
            }

            return true;
        }

        [DebuggerStepThrough]
        public bool IsVolumeExist(string volumeName)
        {
            try
            {
                string cmdText = String.Format("getVolumeInfo volumeName=\"{0}\" verbose=0 searchDepth=1", EscapeArg(volumeName));
                CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
                resp.CheckExc();

                return true;
            }
            catch (Exception ex)
            {
                CHpCliqException cliqExc = ex as CHpCliqException;
                // Volumes are matched on CliqVolumeNotFound. The snapshot checks use
                // CliqObjectNotFound.
                if ((null != cliqExc) && (cliqExc.ErrorCode == EHpCliqErrorCode.CliqVolumeNotFound))
                {
                    return false;
                }
            }

            return true;
        }

        public void UpdateVolumeInfoEx(CHpVolumeInfo vol)
        {
            try
            {
                // searchDepth=3 brings back the volume together with its nested children. The
                // volume's own XML node is then replaced with the reply's content node, so
                // existing references to vol see the new data.
                string cmdText = String.Format("getVolumeInfo volumeName=\"{0}\" searchDepth=3", EscapeArg(vol.Name));
                CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
                resp.CheckExc();
                vol.ReplaceNode(resp.ContentNode);
            }
            catch (Exception ex)
            {
                // Adds the volume name to the exception's trace. The bare throw then rethrows the
                // original exception object.
                CExceptionUtil.RegenTraceExc(ex, "Failed to update volume '{0}' hierarchy.", vol.Name);
                throw;
            }
        }

        public void UpdateClusterInfoEx(CHpClusterInfo cluster)
        {
            try
            {
                // Uses the same depth as GetClusterInfoRecursive, so the refreshed cluster node
                // includes its volumes.
                String cmdText = String.Format("getClusterInfo clusterName=\"{0}\" searchDepth=2", EscapeArg(cluster.Name));
                CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
                resp.CheckExc();
                cluster.ReplaceNode(resp.ContentNode);
            }
            catch (Exception ex)
            {
                CExceptionUtil.RegenTraceExc(ex, "Failed to update cluster '{0}' hierarchy.", cluster.Name);
                throw;
            }
        }

        public CHpServersInfo GetServerInfo()
        {
            string cmdText = "getServerInfo";
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);

            return new CHpServersInfo(resp);
        }

        public CHpStorageSystemInfo GetNsmInfo()
        {
            string cmdText = "getNsmInfo";
            CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);

            return new CHpStorageSystemInfo(resp);
        }

        /// <summary>
        /// useChap is sent as "1" or "0". Like the other changing commands, it uses RunCmd without
        /// retry, and the response is not returned.
        /// </summary>
        public void CreateServer(string serverName, bool bUseChap, string iqn)
        {
            string cmdText = String.Format("createServer serverName=\"{0}\" useChap=\"{1}\" initiator=\"{2}\"",
                EscapeArg(serverName), bUseChap ? "1" : "0", EscapeArg(iqn));

            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        /// <summary>
        /// An existing server is looked up by IQN only. If a server with a different name already
        /// holds this IQN, nothing is created. Two commands are sent: getServerInfo, then
        /// createServer only if needed.
        /// </summary>
        public void CheckOrCreateServer(string serverName, bool bUseChap, string iqn)
        {
            CHpServersInfo servsInfo = GetServerInfo();

            if (servsInfo.FindServerByIqn(iqn) == null)
            {
                CreateServer(serverName, bUseChap, iqn);
            }
        }

        public void CloneSnapshot(string snapVolName, string smartCloneName)
        {
            string cmdText = String.Format("cloneSnapshot snapshotName=\"{0}\" volumeName=\"{1}\"", EscapeArg(snapVolName), EscapeArg(smartCloneName));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        /// <summary>
        /// No accessRights argument is sent here, so the SAN uses its own default.
        /// </summary>
        public void AssignVolume(string volumeName, string initiatorIqn)
        {
            string cmdText = String.Format("assignVolume volumeName=\"{0}\" initiator=\"{1}\"", EscapeArg(volumeName), EscapeArg(initiatorIqn));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        public void AssignVolume(string volumeName, string initiatorIqn, string accessRights)
        {
            string cmdText = String.Format("assignVolume volumeName=\"{0}\" initiator=\"{1}\" accessRights=\"{2}\"", EscapeArg(volumeName), EscapeArg(initiatorIqn), EscapeArg(accessRights));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        public void AssignVolumeToServer(string volumeName, string serverName)
        {
            string cmdText = String.Format("assignVolumeToServer volumeName=\"{0}\" serverName=\"{1}\"", EscapeArg(volumeName), EscapeArg(serverName));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        public void DeleteVolume(string volumeName)
        {
            string cmdText = String.Format("deleteVolume volumeName=\"{0}\"", EscapeArg(volumeName));
            // confirm is true, so the invoker sends a "y" line right after the command to answer
            // the SAN's confirmation prompt.
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, true);
        }

        public void DeleteSnapshot(string snapshotName)
        {
            string cmdText = String.Format("deleteSnapshot snapshotName=\"{0}\"", EscapeArg(snapshotName));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, true);
        }

        /// <summary>
        /// Optional parts are added after the required arguments. An empty or null description is
        /// left out, and bAppAwareSnapshot adds managed=1. For example, volume "v1", snapshot "s1",
        /// description "d" and app-aware give: createSnapshot volumeName="v1" snapshotName="s1"
        /// description="d" managed=1.
        /// </summary>
        public void CreateSnapshot(string volumeName, string snapshotName, bool bAppAwareSnapshot, string description)
        {
            string cmdText = String.Format("createSnapshot volumeName=\"{0}\" snapshotName=\"{1}\"", EscapeArg(volumeName), EscapeArg(snapshotName));
            if (!String.IsNullOrEmpty(description))
            {
                cmdText += String.Format(" description=\"{0}\"", EscapeArg(description));
            }

            if (bAppAwareSnapshot)
            {
                cmdText += " managed=1";
            }

            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, true);
        }

        public void DeleteServer(string serverName)
        {
            // prompt=false is passed inside the command itself, so confirm is false here, unlike
            // the other deletes.
            string cmdText = String.Format("deleteServer servername=\"{0}\" prompt=false", EscapeArg(serverName));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        public void UnassignVolumeToServer(string volumeName, string serverName)
        {
            string cmdText = String.Format("unassignVolumeToServer volumeName=\"{0}\" serverName=\"{1}\"", EscapeArg(volumeName), EscapeArg(serverName));
            _cliqSshInvoker.RunCmd(cmdText, this._commandTimeout, false);
        }

        public CHpServerJobsInfo GetServerJobsInfo(string serverIp)
        {
            // Failures are given the server IP in their trace and then rethrown. Callers get no
            // partial result.
            try
            {
                string cmdText = String.Format("getServerJobInfo serverIp=\"{0}\"", EscapeArg(serverIp));
                CHpCliqResponseContainer resp = _cliqSshInvoker.RunCmdWithRetry(cmdText, this._commandTimeout, false);
                resp.CheckExc();

                return new CHpServerJobsInfo(resp);
            }
            catch (Exception ex)
            {
                CExceptionUtil.RegenTraceExc(ex, "Failed to list jobs managed by server '{0}'.", serverIp);
                throw;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Removes double quotes, CR and LF, so a value can neither close its quoted argument early
        /// nor start a new command line. For example, ab"c\r\n becomes abc. Null is returned as is,
        /// and String.Format then writes it as empty.
        /// </summary>
        private static string EscapeArg(string value)
        {
            if (null == value)
                return value;

            return value.Replace("\"", String.Empty).Replace("\r", String.Empty).Replace("\n", String.Empty);
        }

        private readonly CHpCliqInvoker _cliqSshInvoker;
        /// <summary>
        /// Read by every command at the time of the call. Setting CommandTimeout affects only later
        /// commands.
        /// </summary>
        private int _commandTimeout = DEFAULT_COMMAND_TIMEOUT;
        #endregion
    }
}
