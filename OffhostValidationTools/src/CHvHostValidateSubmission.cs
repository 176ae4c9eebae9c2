/*
 * Runs one validation of an HvHost against an Offhost as a submission. Process adds both hosts to
 * a new report, loads a validation context for the host, asks a volume checker for snapshot
 * requests and runs each request through one snapshot tester, then serializes the report. Every
 * step writes to the same tool task log. Each change to that log is raised again as
 * TaskLogUpdated, carrying this submission's Id. On failure the exception is logged, added to the
 * task log as a failure and rethrown.
 */
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Components.TasksFramework;
using Cyleno.Backup.Interaction.Management;
using Log = Cyleno.Backup.Common.Log;

namespace OffhostValidationTools
{
    public class CHvHostValidateSubmission : ISubmission
    {
        public event EventHandler<TaskLogEventArgs> TaskLogUpdated;
        /// <summary>
        /// Copies the delegate to a local first, so a handler that unsubscribes between the null
        /// check and the call cannot cause a null dereference.
        /// </summary>
        public void OnTaskLogUpdated(Guid id)
        {
            EventHandler<TaskLogEventArgs> handler = TaskLogUpdated;
            if(handler != null)
            {
                handler(this, new TaskLogEventArgs(id));
            }
        }
        
        private CSubmissionResult _result;
        private readonly CHvHostValidationRequest _request;
        private readonly CToolTaskLog _toolTaskLog;
        private readonly Guid _id;
        public Guid Id { get { return _id; } }
        public String HostName { get { return _request.HvHost.Name; } }
        public String OffhostName { get { return _request.Offhost.Name; } }

        public CTaskLog TaskLog
        {
            get
            {
                return _toolTaskLog.TaskLog;
            }
        }

        public CHvHostValidateSubmission(CHost hvHost, CHost offhost) : this(new CHvHostValidationRequest(hvHost, offhost))
        {
        }

        public CHvHostValidateSubmission(CHvHostValidationRequest request)
        {
            _toolTaskLog = new CToolTaskLog();
            // Subscribing here forwards every later task log update as TaskLogUpdated, tagged with
            // this submission's Id.
            _toolTaskLog.TaskLog.OnTaskLogUpdate += TaskLogOnTaskLogUpdate;
            _request = request;
            _id = Guid.NewGuid();
        }

        private void TaskLogOnTaskLogUpdate(object sender, EventArgs e)
        {
            OnTaskLogUpdated(_id);
        }

        public void Process()
        {
            try
            {
                COffhostValidationXmlReport report = new COffhostValidationXmlReport();
                report.AddOffhost(_request.Offhost);
                CHostValidationXmlResult hostResult = report.AddHost(_request.HvHost);
                CHvHostValidationCtx ctx = CHvHostValidationCtxLoader.LoadCtx(_request.HvHost, _toolTaskLog, hostResult);
                CHvHostVolumeChecker volumeChecker = new CHvHostVolumeChecker(ctx, _request.HvHost.Name, _toolTaskLog);
                // The snapshot requests are derived from hostResult, and each test writes its
                // outcome back into hostResult inside the report.
                CVolumeSnapshotRequest[] snapshotRequests = volumeChecker.GetSnapshotRequests(hostResult);
                // The using block disposes the tester even when a Test call throws partway through
                // the requests.
                using(CSnapshotTester tester = new CSnapshotTester(_request.HvHost, _request.Offhost, _toolTaskLog))
                {
                    foreach(CVolumeSnapshotRequest request in snapshotRequests)
                    {
                        tester.Test(request, hostResult);
                    }
                }
                _toolTaskLog.AddSucceeded("[TBD][{0}] Test was finished.", _request.HvHost.Name);
                report.Serial();
                _toolTaskLog.AddSucceeded("[TBD] Test was finished.");
            }
            catch(Exception ex)
            {
                Log.Exception(ex, "Failed to process server '{0}'.", _request.HvHost.Name);
                _toolTaskLog.AddFailed(ex);
                // A bare throw keeps the original stack trace, so the caller still sees the
                // failure after it has been logged.
                throw;
            }
        }

        public void Skip()
        {
        }

        public void SetResult(CSubmissionResult result)
        {
            // Result stays null until SetResult is called; this class never sets it itself.
            _result = result;
        }

        public CSubmissionResult Result
        {
            get
            {
                return _result;
            }
        }
    }
}
