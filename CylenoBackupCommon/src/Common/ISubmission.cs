namespace Cyleno.Backup.Common
{
    /// <summary>
    /// A piece of work run by a worker thread, which then hands it its result.
    /// </summary>
    public interface ISubmission
    {
        void Process();

        void SetResult(CSubmissionResult result);
    }
}
