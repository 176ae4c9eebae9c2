// Stand-in for the backup server's job management service: the jobs of BackupServer.xml with their
// items and sessions (<Session Kind State Retry End/>), and verification (Drv) sessions with their tasks.
// Sessions started here stay "Working" until stopped; no backup really runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyleno.Backup.Common;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ServerStub
{
    internal class CJobObject : CServerObject
    {
        private const string Working = "Working";

        public CJobObject(CStubSession session) : base(session) { }

        public bool IsAvailable { get { return (bool)Data.Attribute("JobServiceAvailable"); } }

        public Guid StartJob(Guid jobId) { return StartSession(Job(jobId), "Increment", 0); }

        public Guid StartFullBackupJob(Guid jobId) { return StartSession(Job(jobId), "Full", 0); }

        /// <summary>
        /// Only a job whose last session failed is retried.
        /// </summary>
        public Guid RetryJob(Guid jobId)
        {
            XElement job = Job(jobId);
            XElement last = job.Elements("Session").LastOrDefault();
            if (last == null || (string)last.Attribute("State") != "Failed")
                throw ExceptionFactory.Create("The last session of job [{0}] has not failed.", (string)job.Attribute("Name"));
            return StartSession(job, "Retry", (int)last.Attribute("Retry") + 1);
        }

        public void StopJob(Guid jobId)
        {
            XElement job = Job(jobId);
            List<XElement> running = job.Elements("Session").Where(s => (string)s.Attribute("State") == Working).ToList();
            if (running.Count == 0)
                throw ExceptionFactory.Create("Job [{0}] is not running.", (string)job.Attribute("Name"));
            running.ForEach(Stop);
        }

        public void StopSession(Guid sessionId) { Stop(JobSession(sessionId, null)); }

        public void DisableJobSchedule(Guid jobId) { Job(jobId).SetAttributeValue("ScheduleEnabled", false); }

        /// <summary>
        /// Verifies the job's backups as of backupDate, so the job needs a restore point made by then.
        /// </summary>
        public Guid StartDrvJob(Guid jobId, DateTime backupDate)
        {
            XElement job = Job(jobId);
            if (!RestorePoints(jobId).Any(rp => (DateTime)rp.Attribute("Time") <= backupDate.ToUniversalTime()))
                throw ExceptionFactory.Create("Job [{0}] has no restore point made by {1}.", (string)job.Attribute("Name"), backupDate);
            return StartSession(job, "Drv", 0);
        }

        public void StopDrvSession(Guid sessionId, string reason)
        {
            XElement session = JobSession(sessionId, "Drv");
            Stop(session);
            session.SetAttributeValue("Reason", reason);
        }

        public Guid StartDrvOib(Guid jobId, Guid sessionId, Guid oibId, bool powerOffVmOnFail, bool troubleshootMode)
        {
            XElement session = JobSession(sessionId, "Drv");
            if ((Guid)session.Parent.Attribute("Id") != jobId || (string)session.Attribute("State") != Working)
                throw ExceptionFactory.Create("Session [{0}] is no running verification of job [{1}].", sessionId, jobId);
            if (!RestorePoints(jobId).Any(rp => (Guid)rp.Attribute("Id") == oibId))
                throw ExceptionFactory.Create("Restore point [{0}] is not one of job [{1}].", oibId, jobId);
            var taskId = Guid.NewGuid();
            session.Add(new XElement("Task", new XAttribute("Id", taskId), new XAttribute("OibId", oibId), new XAttribute("State", Working),
                new XAttribute("PowerOffVmOnFail", powerOffVmOnFail), new XAttribute("TroubleshootMode", troubleshootMode)));
            return taskId;
        }

        public void StopDrvOib(Guid taskSessionId)
        {
            XElement task = Data.Elements("Job").Elements("Session").Elements("Task").FirstOrDefault(t => (Guid)t.Attribute("Id") == taskSessionId);
            if (task == null)
                throw ExceptionFactory.Create("Verification task [{0}] is not found.", taskSessionId);
            Stop(task);
        }

        /// <summary>
        /// True when the session failed and its job has retries left.
        /// </summary>
        public bool WouldTheFailedJobBeRetried(Guid sessionId)
        {
            XElement session = JobSession(sessionId, null);
            return (string)session.Attribute("State") == "Failed" && (int)session.Attribute("Retry") < (int)session.Parent.Attribute("Retries");
        }

        public string EditBackupJob(Guid jobId)
        {
            XElement job = Job(jobId);
            return new CDbBackupJobInfo
            {
                Id = jobId,
                Name = (string)job.Attribute("Name"),
                RepositoryId = (Guid)job.Attribute("RepositoryId"),
                ScheduleEnabled = (bool)job.Attribute("ScheduleEnabled"),
            }.Serial();
        }

        public void UpdateBackupJob(string jobInfo, string jobItems)
        {
            CDbBackupJobInfo info = CDbBackupJobInfo.Unserial(jobInfo);
            XElement job = Job(info.Id);
            CheckJobInfo(info, job);
            job.SetAttributeValue("Name", info.Name);
            job.SetAttributeValue("RepositoryId", info.RepositoryId);
            job.SetAttributeValue("ScheduleEnabled", info.ScheduleEnabled);
            job.Elements("Item").Remove();
            job.AddFirst(CJobItem.UnserialArray(jobItems).Select(i => new XElement("Item", new XAttribute("ObjectId", i.ObjectId), new XAttribute("Name", i.Name))));
        }

        public string GetBackupJobObjects(Guid jobId)
        {
            return CJobItem.SerialArray(Job(jobId).Elements("Item")
                .Select(i => new CJobItem { ObjectId = (string)i.Attribute("ObjectId"), Name = (string)i.Attribute("Name") }));
        }

        /// <summary>
        /// The first run after now: daily at the schedule's time, or every auto-schedule period counted from it.
        /// </summary>
        public bool TryToComputeNextJobRun(string scheduleOptions, string autoScheduleOptions, out DateTime nextRunTime)
        {
            ScheduleOptions options = ScheduleOptions.Deserialize(scheduleOptions);
            TimeSpan step = autoScheduleOptions.Length == 0 ? TimeSpan.FromDays(1) : CAutoScheduleOptions.Unserial(autoScheduleOptions).Period;
            nextRunTime = DateTime.MinValue;
            if (!options.Enabled || step <= TimeSpan.Zero)
                return false;
            DateTime now = DateTime.Now;
            for (nextRunTime = now.Date.AddDays(-1) + options.DailyTime; nextRunTime <= now; nextRunTime += step) { }
            return true;
        }

        /// <summary>
        /// A new job with the settings given and the source job's items.
        /// </summary>
        public void CloneBackupJob(Guid jobId, string jobInfo)
        {
            XElement source = Job(jobId);
            CDbBackupJobInfo info = CDbBackupJobInfo.Unserial(jobInfo);
            CheckJobInfo(info, null);
            Data.Add(new XElement("Job", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Name", info.Name), new XAttribute("RepositoryId", info.RepositoryId),
                new XAttribute("ScheduleEnabled", info.ScheduleEnabled), source.Attribute("Retries"), source.Elements("Item")));
        }

        public string GetBackupRepositoriesInfo() { return CSerialHelper.SerialGuidStringDict(Names("Repository")); }

        public string GetJobs() { return CSerialHelper.SerialGuidStringDict(Names("Job")); }

        private Dictionary<Guid, string> Names(string element)
        {
            return Data.Elements(element).ToDictionary(e => (Guid)e.Attribute("Id"), e => (string)e.Attribute("Name"));
        }

        private void CheckJobInfo(CDbBackupJobInfo info, XElement job)
        {
            if (Data.Elements("Job").Any(j => j != job && (string)j.Attribute("Name") == info.Name))
                throw ExceptionFactory.Create("A job named [{0}] already exists.", info.Name);
            if (!Names("Repository").ContainsKey(info.RepositoryId))
                throw ExceptionFactory.Create("Repository [{0}] is not found.", info.RepositoryId);
        }

        private XElement Job(Guid jobId)
        {
            XElement job = Data.Elements("Job").FirstOrDefault(j => (Guid)j.Attribute("Id") == jobId);
            if (job == null)
                throw ExceptionFactory.Create("Job [{0}] is not found.", jobId);
            return job;
        }

        private XElement JobSession(Guid sessionId, string kind)
        {
            XElement session = Data.Elements("Job").Elements("Session").FirstOrDefault(s => (Guid)s.Attribute("Id") == sessionId);
            if (session == null)
                throw ExceptionFactory.Create("Session [{0}] is not found.", sessionId);
            if (kind != null && (string)session.Attribute("Kind") != kind)
                throw ExceptionFactory.Create("Session [{0}] is no {1} session.", sessionId, kind);
            return session;
        }

        private IEnumerable<XElement> RestorePoints(Guid jobId)
        {
            return Data.Elements("RestorePoint").Where(rp => (Guid)rp.Attribute("JobId") == jobId);
        }

        private Guid StartSession(XElement job, string kind, int retry)
        {
            if (job.Elements("Session").Any(s => (string)s.Attribute("State") == Working))
                throw ExceptionFactory.Create("Job [{0}] is already running.", (string)job.Attribute("Name"));
            var sessionId = Guid.NewGuid();
            job.Add(new XElement("Session", new XAttribute("Id", sessionId), new XAttribute("Kind", kind), new XAttribute("State", Working),
                new XAttribute("Retry", retry), new XAttribute("Start", DateTime.UtcNow)));
            return sessionId;
        }

        private static void Stop(XElement session)
        {
            if ((string)session.Attribute("State") != Working)
                throw ExceptionFactory.Create("[{0}] is not running.", (Guid)session.Attribute("Id"));
            session.SetAttributeValue("State", "Stopped");
            session.SetAttributeValue("End", DateTime.UtcNow);
        }
    }
}
