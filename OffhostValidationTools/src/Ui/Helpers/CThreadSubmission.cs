/*
 * Runs a submission's worker once on a thread-pool thread through the Work delegate's BeginInvoke.
 * When the run ends, whether it succeeds or throws, it raises AfterMissionComplete from that
 * thread. StartJob begins the run; Cancel asks the submission to stop and then waits with
 * EndInvoke, so StartJob must come first.
 */
using System;
using Cyleno.Backup.Common;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class CThreadSubmission
    {
        readonly CHvValidateSubmission _submission;
        readonly CWorker _worker;
        readonly Action _action;
        /// <summary>
        /// Handle of the latest StartJob, which Cancel waits on.
        /// </summary>
        IAsyncResult _aResult;

        public event EventHandler AfterMissionComplete;

        public bool IsWorking
        {
            get { return _worker.State == CWorker.EState.InProgress; }
        }

        void OnAfterMissionComplete()
        {
            EventHandler handler = AfterMissionComplete;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private CThreadSubmission(CHvValidateSubmission submission)
        {
            _submission = submission;
            _worker = CWorker.Create(submission);
            _action = new Action(this.Work);
        }

        public static CThreadSubmission Create(CHvValidateSubmission submission)
        {
            return new CThreadSubmission(submission);
        }

        public void StartJob()
        {
            _aResult = _action.BeginInvoke(null, null);
        }

        public void Cancel()
        {
            _submission.Cancel();
            _action.EndInvoke(_aResult);
        }

        /// <summary>
        /// Exceptions are caught and stored in the result, so none reaches EndInvoke. The finally
        /// block sets the worker complete before raising the event, so IsWorking is already false
        /// when handlers run.
        /// </summary>
        void Work()
        {
            Exception earlyStop = null;
            bool successful = false;
            try
            {                
                _worker.Prepare();
                _worker.SetProcessing();
                _worker.Work();

                successful = true;
            }
            catch(Exception ex)
            {
                earlyStop = ex;
            }
            finally
            {
                CSubmissionResult result = new CSubmissionResult(successful, earlyStop);
                
                _worker.SetComplete(result);
                OnAfterMissionComplete();
            }
        }
    }
}
