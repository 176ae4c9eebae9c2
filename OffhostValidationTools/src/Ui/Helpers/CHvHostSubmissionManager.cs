/*
 * Wraps a validation submission for the UI. It runs the submission on a background thread through
 * CThreadSubmission and raises the submission's progress again as its own events. The constructor
 * subscribes to the thread wrapper's completion and to the submission's task-log, host-validated
 * and host-start events, so handlers attached before Execute see the whole run. Each event is
 * marshalled to the invoker's thread when an invoker is given and reports InvokeRequired;
 * otherwise it is raised on the calling thread. Log events carry only the updates exported since
 * the last one, tracked by _usn.
 */
using System;
using Cyleno.Backup.Common;
using System.ComponentModel;
using Cyleno.Backup.Interaction.Management;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class CHvHostSubmissionManager
    {
        readonly CThreadSubmission _pool;
        readonly ISynchronizeInvoke _invoker;
        readonly CHvValidateSubmission _submission;

        public CHvValidateSubmission Submission
        {
            get { return _submission; }
        }
        /// <summary>
        /// Zero until the first log export. After that it holds the UpdateUSN of the last exported
        /// batch.
        /// </summary>
        ulong _usn;

        #region Events

        public event EventHandler<CSubmissionEventArgs> Complete;
        public event EventHandler<CTaskLogEventArgs> LogUpdated;
        public event EventHandler<CHostValidationEventArgs> HostValidated;
        public event EventHandler<CHostValidationEventArgs> HostStartValidate;
        
        void OnHostStartValidate(CHostValidationEventArgs e)
        {
            EventHandler<CHostValidationEventArgs> handler = HostStartValidate;
            if (handler != null)
            {
                // Invoke is synchronous, so the worker thread that raised the event waits until
                // the UI handler returns. With no invoker, handlers run on whatever thread raised
                // the source event.
                if (_invoker != null && _invoker.InvokeRequired)
                    _invoker.Invoke(handler, new object[] { this, e });
                else
                    handler(this, e);
            }
        }

        void OnHostValidated(CHostValidationEventArgs e)
        {
            EventHandler<CHostValidationEventArgs> handler = HostValidated;
            if (handler != null)
            {
                if (_invoker != null && _invoker.InvokeRequired)
                    _invoker.Invoke(handler, new object[] { this, e });
                else
                    handler(this, e);
            }
        }


        void OnLogUpdated(CTaskLogEventArgs e)
        {
            EventHandler<CTaskLogEventArgs> handler = LogUpdated;
            if (handler != null)
            {
                if (_invoker != null && _invoker.InvokeRequired)
                    _invoker.Invoke(handler, new object[] { this, e });
                else
                    handler(this, e);
            }
        }

        void OnComplete(CSubmissionEventArgs e)
        {
            EventHandler<CSubmissionEventArgs> handler = Complete;
            if (handler != null)
            {
                if (_invoker != null && _invoker.InvokeRequired)
                    _invoker.Invoke(handler, new object[] { this, e });
                else
                    handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// The invoker may be null, in which case events are raised directly. If it is a Form, it
        /// also becomes the owner of the waiting form shown by Cancel.
        /// </summary>
        public CHvHostSubmissionManager(CHvValidateSubmission submission, ISynchronizeInvoke invoker)
        {
            _submission = submission;
            _invoker = invoker;

            _pool = CThreadSubmission.Create(_submission);
            _pool.AfterMissionComplete += AfterMissionComplete;

            _submission.TaskLog.OnTaskLogUpdate += OnTaskLogUpdate;
            _submission.HostValidated += SubmissionHostValidated;
            _submission.HostStartValidate += SubmissionHostStartValidate;
        }

        void OnTaskLogUpdate(object sender, EventArgs e)
        {
            OnLogUpdated(new CTaskLogEventArgs(GetLog()));
        }

        void AfterMissionComplete(object sender, EventArgs e)
        {
            CSubmissionResult result = _submission.Result;
            OnComplete(new CSubmissionEventArgs(result));
        }       
        
        #region Submission & Log
        
        void SubmissionHostValidated(object sender, CHostValidationEventArgs e)
        {
            OnHostValidated(e);
        }

        void SubmissionHostStartValidate(object sender, CHostValidationEventArgs e)
        {
            OnHostStartValidate(e);
        }
        
        /// <summary>
        /// Passes the stored number to ExportUpdates, then keeps the returned UpdateUSN. Each
        /// LogUpdated event therefore carries only the entries after the previous export.
        /// </summary>
        CTaskLogUpdates GetLog()
        {
            CTaskLogUpdates updates = _submission.TaskLog.ExportUpdates(_usn);
            _usn = updates.UpdateUSN;
            return updates;
        }
        
        #endregion

        #region Actions

        /// <summary>
        /// Shows a waiting form while the thread wrapper's Cancel runs in the background. That call
        /// asks the submission to cancel, then blocks until the work delegate ends, so Execute must
        /// have been called first to store the handle it waits on.
        /// </summary>
        public void Cancel()
        {
            using (WaitingForm form = new WaitingForm())
            {
                form.Owner = _invoker as System.Windows.Forms.Form;
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                form.Message = "[TBD] Cancellation task";

                CBackgroundFunctionRunner.Run(_pool.Cancel, form);
            }
        }
 
        public void Execute()
        {
            _pool.StartJob();
        }

        /// <summary>
        /// Behaves exactly like Cancel, including the waiting form.
        /// </summary>
        public void Stop()
        {
            Cancel();
        }

        /// <summary>
        /// True only while the worker is in the InProgress state, that is, between SetProcessing
        /// and SetComplete.
        /// </summary>
        public bool IsWorking 
        {
            get { return _pool.IsWorking; }
        }
        #endregion
    }
}
