/*
 * Client-side wrapper for a remote file-level restore object, which also serves its lease calls
 * through the same object reference and invoker. Every method builds a CCallSpec that names the
 * remote method, adds named inputs and runs it through the invoker. It then reads results from
 * OutSpec, either the return value or named serialized out values. OpenRestoreSession yields a
 * Guid that the session-scoped methods take back as restoreSessionId, and Mount also takes a lease
 * id of the kind CreateLease returns. Typed model objects cross the wire as strings made by Serial
 * and are rebuilt with Unserial.
 */
using System;
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Backup.Model;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    /// <summary>
    /// The lease members are explicit interface implementations, so callers reach CreateLease,
    /// DestroyLease, KeepAlive and GetTTL only through an IVbSrvLeaseService reference.
    /// </summary>
    public class CVbSrvFileRestoreManagementService : IVbSrvFileRestoreManagementService, IVbSrvLeaseService
    {
        private CVbSrvInvoker _invoker;
        private CRemoteObjRef _objRef;

        public CVbSrvFileRestoreManagementService(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region IFileRestoreService Members

        public Guid OpenRestoreSession(object flrSpec)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "OpenRestoreSession");

            // The cast throws InvalidCastException unless flrSpec is a CFileLevelRestoreSpec, and
            // a null flrSpec fails with NullReferenceException at Serial.
            callSpec.InParams.Add("flrSpec", ((CFileLevelRestoreSpec)flrSpec).Serial());
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        public object Mount(Guid restoreSessionId, Guid leaseId, Guid oib)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "Mount");

            callSpec.InParams.Add("restoreSessionId", restoreSessionId);
            callSpec.InParams.Add("leaseId", leaseId);
            callSpec.InParams.Add("oibId", oib);
            _invoker.Invoke(callSpec);

            // The return value arrives as a string, is rebuilt into a CFLRMountResult and is
            // returned typed as object.
            return CFLRMountResult.Unserial(callSpec.OutSpec.ReturnValue.ToString());
        }

        public void StartSrvAgent(Guid restoreSessionId, out string srvLogin, out string srvPwd, out int portNumber)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StartSrvAgent");

            callSpec.InParams.Add("restoreSessionId", restoreSessionId);
            _invoker.Invoke(callSpec);

            // The three out values are read by name from the serialized out parameters after
            // Invoke, and the port is converted to int.
            srvLogin = callSpec.OutSpec.GetSerializedParam("srvLogin").ToString();
            srvPwd = callSpec.OutSpec.GetSerializedParam("srvPwd").ToString();
            portNumber = callSpec.OutSpec.GetSerializedParam("portNumber").ToInt32();
        }

        public void StopSrvAgent(Guid restoreSessionId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StopSrvAgent");

            callSpec.InParams.Add("restoreSessionId", restoreSessionId);
            _invoker.Invoke(callSpec);
        }

        public void Unmount(Guid restoreSessionId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "Unmount");

            callSpec.InParams.Add("restoreSessionId", restoreSessionId);
            _invoker.Invoke(callSpec);
        }

        public void CloseRestoreSession(Guid restoreSessionId, bool success, string additionalInfo)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "CloseRestoreSession");

            callSpec.InParams.Add("restoreSessionId", restoreSessionId);
            callSpec.InParams.Add("success", success);
            callSpec.InParams.Add("additionalInfo", additionalInfo);
            _invoker.Invoke(callSpec);
        }

        public Guid StartFileLevelRestoreJob(object info)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StartFileLevelRestoreJob");
            // Uses the same flrSpec parameter name and cast as OpenRestoreSession, so the same
            // type and null rules apply to info.
            callSpec.InParams.Add("flrSpec", ((CFileLevelRestoreSpec)info).Serial());
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        public object GetRestoreJobInfo(Guid sessionId, long logUsn, long fileLogUsn)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetRestoreJobInfo");
            callSpec.InParams.Add("restoreSessionId", sessionId);
            callSpec.InParams.Add("logUsn", logUsn);
            callSpec.InParams.Add("fileLogUsn", fileLogUsn);
            _invoker.Invoke(callSpec);

            // The returned job info is a serialized CFLRJobInfo string, and the two USN arguments
            // are passed through unchanged.
            return CFLRJobInfo.Unserial(callSpec.OutSpec.ReturnValue.ToString());
        }

        public bool LocalPathExists(string path, bool isDir, out System.UInt64 size)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "LocalPathExists");
            callSpec.InParams.Add("path", path);
            callSpec.InParams.Add("isDir", isDir);
            _invoker.Invoke(callSpec);
            // The out parameter is filled before the return value is read, so size is set whenever
            // Invoke returns, whatever the boolean result.
            size = callSpec.OutSpec.GetSerializedParam("size").ToUInt64();

            return callSpec.OutSpec.ReturnValue.ToBoolean();
        }

        public bool IsVssCredsExists(Guid oibId, out string guestName)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "IsVssCredsExists");
            callSpec.InParams.Add("oibId", oibId);
            _invoker.Invoke(callSpec);
            // guestName is assigned from the out values regardless of the boolean result.
            guestName = callSpec.OutSpec.GetSerializedParam("guestName").ToString();

            return callSpec.OutSpec.ReturnValue.ToBoolean();
        }
        #endregion

        #region ILeaseService Members
        Guid IVbSrvLeaseService.CreateLease(System.TimeSpan ttl, Guid sessionId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "CreateLease");

            callSpec.InParams.Add("ttl", ttl);
            callSpec.InParams.Add("sessionId", sessionId);
            _invoker.Invoke(callSpec);

            // The returned lease Guid is what Mount takes as leaseId and what DestroyLease,
            // KeepAlive and GetTTL take.
            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        void IVbSrvLeaseService.DestroyLease(Guid leaseId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "DestroyLease");

            callSpec.InParams.Add("leaseId", leaseId);
            _invoker.Invoke(callSpec);

        }

        void IVbSrvLeaseService.KeepAlive(Guid leaseId)
        {
            // Shares the remote method name KeepAlive with the client sponsor, but here it targets
            // this object and carries the lease id.
            CCallSpec callSpec = CCallSpec.Make(_objRef, "KeepAlive");

            callSpec.InParams.Add("leaseId", leaseId);
            _invoker.Invoke(callSpec);

        }

        System.TimeSpan IVbSrvLeaseService.GetTTL(Guid leaseId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetTTL");

            callSpec.InParams.Add("leaseId", leaseId);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToTimeSpan();
        }
        #endregion
    }
}
