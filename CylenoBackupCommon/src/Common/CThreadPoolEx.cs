/*
 * Queues each submission to the .NET thread pool and returns without waiting. On its pool thread a
 * submission first gets a null result, then runs Process, then gets a success result. If Process
 * or the first SetResult throws, the exception is logged and handed back inside a failure result.
 */
using System;
using System.Threading;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Runs submissions on pool threads, each one handed its result when it ends.
    /// </summary>
    public class CThreadPoolEx
    {
        private readonly ISubmission[] _submissions;

        private CThreadPoolEx(ISubmission[] submissions)
        {
            _submissions = submissions;
        }

        public static CThreadPoolEx Create(ISubmission[] submissions)
        {
            return new CThreadPoolEx(submissions);
        }

        /// <summary>
        /// Queues every submission and returns at once.
        /// </summary>
        public void StartJob()
        {
            foreach (ISubmission submission in _submissions)
                ThreadPool.QueueUserWorkItem(Run, submission);
        }

        private static void Run(object state)
        {
            ISubmission submission = (ISubmission)state;
            try
            {
                // Clears any earlier result, so until the run ends the submission holds null.
                submission.SetResult(null);
                submission.Process();
                submission.SetResult(new CSubmissionResult(true, null));
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "Submission '{0}' stopped.", submission.GetType().Name);
                submission.SetResult(new CSubmissionResult(false, ex));
            }
        }
    }
}
