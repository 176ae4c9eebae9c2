/*
 * Tracks the state of one submission run and passes the work on to it. The expected order is
 * Prepare, which clears the previous result, then SetProcessing, Work, and SetComplete, which
 * stores the new result and returns the state to None.
 */
using Cyleno.Backup.Common;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class CWorker
    {
        /// <summary>
        /// There is no completed state. After SetComplete the state is None again, the same as
        /// before the first run.
        /// </summary>
        public enum EState
        {
            None,
            Prepared,
            InProgress
        }

        readonly ISubmission _submission;
        EState _state;

        private CWorker(ISubmission submission, EState state)
        {
            _submission = submission;
            _state = state;
        }

        public ISubmission Submission
        {
            get { return _submission; }
        }

        public EState State
        {
            get { return _state; }
        }

        public void Prepare()
        {
            _state = EState.Prepared;
            _submission.SetResult(null);
        }

        public void Work()
        {
            _submission.Process();
        }

        public void SetProcessing()
        {
            _state = EState.InProgress;
        }

        public void SetComplete(CSubmissionResult result)
        {
            _state = EState.None;
            _submission.SetResult(result);
        }

        public static CWorker Create(ISubmission submission)
        {
            return new CWorker(submission, EState.None);
        }
    }
}
