/*
 * Client wrapper for a remote job management object, reached through a reference and the shared
 * invoker supplied by the session. Each member maps one C# call onto one remote method of the same
 * name, except that the IsAvailable getter uses get_IsAvailable. It adds named inputs, invokes,
 * then reads OutSpec. Job and session operations return Guids straight from the return value,
 * while backup job definitions, job items and schedule options travel as strings made by Serial,
 * SerialArray or Serialize. GetJobs alone checks the server version before calling.
 */
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Model;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    public class CVbSrvJobManagementService : IVbSrvJobManagementService
    {
        /// <summary>
        /// Both fields are readonly, so the reference and the invoker stay fixed for the object's
        /// lifetime.
        /// </summary>
        readonly CVbSrvInvoker _invoker;
        readonly CRemoteObjRef _objRef;

        public CVbSrvJobManagementService(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region IVbSrvJobManagementService Members

        /// <summary>
        /// Each read of this property is a remote round trip; nothing is cached.
        /// </summary>
        bool IVbSrvJobManagementService.IsAvailable
        {
            get
            {
                CCallSpec callSpec = CCallSpec.Make(_objRef, "get_IsAvailable");
                _invoker.Invoke(callSpec);

                return callSpec.OutSpec.ReturnValue.ToBoolean();
            }
        }

        /// <summary>
        /// Returns the Guid that the server reports for the started run; StartFullBackupJob,
        /// RetryJob and StartDrvJob follow the same shape.
        /// </summary>
        System.Guid IVbSrvJobManagementService.StartJob(System.Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StartJob");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        void IVbSrvJobManagementService.StopSession(System.Guid sessId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StopSession");
            callSpec.InParams.Add("sessionId", sessId);
            _invoker.Invoke(callSpec);
        }

        Guid IVbSrvJobManagementService.StartFullBackupJob(Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StartFullBackupJob");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }


        Guid IVbSrvJobManagementService.RetryJob(Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "RetryJob");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        void IVbSrvJobManagementService.StopJob(Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StopJob");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);
        }

        void IVbSrvJobManagementService.DisableJobSchedule(Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "DisableJobSchedule");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);
        }

        Guid IVbSrvJobManagementService.StartDrvJob(Guid jobId, System.DateTime backupDate)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StartDrvJob");
            callSpec.InParams.Add("jobId", jobId);
            // The DateTime is added without conversion, unlike the int arguments in the config and
            // browser wrappers, which are widened to long.
            callSpec.InParams.Add("backupDate", backupDate);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        void IVbSrvJobManagementService.StopDrvSession(System.Guid sessId, string reason)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StopDrvSession");
            callSpec.InParams.Add("sessionId", sessId);
            callSpec.InParams.Add("reason", reason);
            _invoker.Invoke(callSpec);
        }

        System.Guid IVbSrvJobManagementService.StartDrvOib(System.Guid jobId, System.Guid sessId, System.Guid oibId,
                                                       bool powerOffVmOnFail, bool troubleshootMode)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StartDrvOib");
            callSpec.InParams.Add("jobId", jobId);
            callSpec.InParams.Add("sessionId", sessId);
            callSpec.InParams.Add("oibId", oibId);
            callSpec.InParams.Add("powerOffVmOnFail", powerOffVmOnFail);
            callSpec.InParams.Add("troubleshootMode", troubleshootMode);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        void IVbSrvJobManagementService.StopDrvOib(System.Guid taskSessId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "StopDrvOib");
            // Takes a task session id, sent as taskSessionId, rather than the session id used by
            // StopDrvSession.
            callSpec.InParams.Add("taskSessionId", taskSessId);
            _invoker.Invoke(callSpec);
        }

        bool IVbSrvJobManagementService.WouldTheFailedJobBeRetried(System.Guid sessionId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "WouldTheFailedJobBeRetried");
            callSpec.InParams.Add("sessionId", sessionId);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToBoolean();
        }

        public object EditBackupJob(Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "EditBackupJob");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);

            // The job definition comes back as a serialized string and is rebuilt into a
            // CDbBackupJobInfo, which UpdateBackupJob and CloneBackupJob later expect back as
            // object.
            return CDbBackupJobInfo.Unserial(callSpec.OutSpec.ReturnValue.ToString());
        }

        public void UpdateBackupJob(object jobInfo, System.Collections.IEnumerable sourceObjects)
        {
            // Both payloads are serialized before the call spec is built, so a jobInfo of the
            // wrong type or a null jobInfo throws before anything is sent.
            string dbBackupJobInfoStr = ((CDbBackupJobInfo)jobInfo).Serial();
            string jobItemsStr = CJobItem.SerialArray(sourceObjects);

            CCallSpec callSpec = CCallSpec.Make(_objRef, "UpdateBackupJob");
            callSpec.InParams.Add("jobInfo", dbBackupJobInfoStr);
            callSpec.InParams.Add("jobItems", jobItemsStr);
            _invoker.Invoke(callSpec);
        }

        public object GetBackupJobObjects(Guid jobId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetBackupJobObjects");
            callSpec.InParams.Add("jobId", jobId);
            _invoker.Invoke(callSpec);

            // Job items come back as one serialized string, decoded by CJobItem.UnserialArray into
            // the kind of collection UpdateBackupJob serializes with SerialArray.
            return CJobItem.UnserialArray(callSpec.OutSpec.ReturnValue.ToString());
        }

        public bool TryToComputeNextJobRun(object options, object autoScheduleOptions, out System.DateTime nextRunTime)
        {
            // options must be a ScheduleOptions because of the hard cast, but autoScheduleOptions
            // is optional: the as cast turns null or any other type into null.
            string scheduleOptionsString = ScheduleOptions.Serialize((ScheduleOptions)options);
            CAutoScheduleOptions autoScheduleOptionsParsed = autoScheduleOptions as CAutoScheduleOptions;
            // A missing auto schedule is sent as an empty string rather than left out, so the
            // parameter is present on every call.
            string autoScheduleOptionsString = autoScheduleOptionsParsed == null ? string.Empty : autoScheduleOptionsParsed.Serial();

            CCallSpec callSpec = CCallSpec.Make(_objRef, "TryToComputeNextJobRun");
            callSpec.InParams.Add("scheduleOptions", scheduleOptionsString);
            callSpec.InParams.Add("autoScheduleOptions", autoScheduleOptionsString);
            _invoker.Invoke(callSpec);

            // nextRunTime is read from the out values before the boolean, so it is assigned even
            // when the method returns false.
            nextRunTime = callSpec.OutSpec.GetSerializedParam("nextRunTime").ToDateTime();

            return callSpec.OutSpec.ReturnValue.ToBoolean();
        }

        public void CloneBackupJob(System.Guid jobId, object jobInfo)
        {
            // Serializes jobInfo first, so a wrong type or null fails before the call spec exists.
            string dbBackupJobInfoStr = ((CDbBackupJobInfo)jobInfo).Serial();
            CCallSpec callSpec = CCallSpec.Make(_objRef, "CloneBackupJob");
            callSpec.InParams.Add("jobId", jobId);
            callSpec.InParams.Add("jobInfo", dbBackupJobInfoStr);
            _invoker.Invoke(callSpec);
        }

        public System.Collections.IEnumerable GetBackupRepositoriesInfo()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetBackupRepositoriesInfo");
            _invoker.Invoke(callSpec);

            // The serialized return value is rebuilt by UnserialGuidStringDict and handed back as
            // a plain IEnumerable; GetJobs uses the same decoding.
            return CSerialHelper.UnserialGuidStringDict(callSpec.OutSpec.ReturnValue.ToString());
        }

        #endregion

        #region IJobManagementService Members

        public System.Collections.IEnumerable GetJobs()
        {
            // Servers older than 6.5 get NotSupportedException without a remote call: a reported
            // 6.0 compares below 6.5 and throws, while 6.5 or 7.0 go on to the call.
            if (_invoker.VbSrvVersion < new System.Version(6, 5))
                throw new System.NotSupportedException("Method 'IJobManagementService.GetJobs' is not supported.");

            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetJobs");
            _invoker.Invoke(callSpec);

            return CSerialHelper.UnserialGuidStringDict(callSpec.OutSpec.ReturnValue.ToString());
        }

        #endregion
    }
}
