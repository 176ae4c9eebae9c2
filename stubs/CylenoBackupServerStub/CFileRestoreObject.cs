// Stand-in for the backup server's file-level restore service: restore sessions on the restore points
// of BackupServer.xml (<RestorePoint><File Path Size/>), leases, mounts written as real files under
// this machine's temp folder, a server agent that is only registered (login, password, port), restore
// jobs that log the files they restore, and checks on this machine's real disk.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using Cyleno.Backup.Common;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ServerStub
{
    internal class CFileRestoreObject : CServerObject
    {
        public CFileRestoreObject(CStubSession session) : base(session) { }

        public Guid OpenRestoreSession(string flrSpec)
        {
            CFileLevelRestoreSpec spec = CFileLevelRestoreSpec.Unserial(flrSpec);
            RestorePoint(spec.OibId);
            var id = Guid.NewGuid();
            Data.Add(new XElement("RestoreSession", new XAttribute("Id", id), new XAttribute("OibId", spec.OibId), new XAttribute("State", "Open")));
            return id;
        }

        public void CloseRestoreSession(Guid restoreSessionId, bool success, string additionalInfo)
        {
            XElement session = RestoreSession(restoreSessionId);
            if (session.Attribute("MountPoint") != null)
                Unmount(restoreSessionId);
            session.SetAttributeValue("AgentPort", null);
            session.SetAttributeValue("State", success ? "Success" : "Failed");
            session.SetAttributeValue("Info", additionalInfo);
        }

        /// <summary>
        /// Writes the restore point's files (of their sizes) under a folder of its own and returns that folder.
        /// </summary>
        public string Mount(Guid restoreSessionId, Guid leaseId, Guid oibId)
        {
            XElement session = RestoreSession(restoreSessionId);
            if ((Guid)Lease(leaseId).Attribute("SessionId") != restoreSessionId)
                throw ExceptionFactory.Create("Lease [{0}] is not one of restore session [{1}].", leaseId, restoreSessionId);
            if (session.Attribute("MountPoint") != null)
                throw ExceptionFactory.Create("Restore session [{0}] has a mount already.", restoreSessionId);
            string mountPoint = Path.Combine(Path.GetTempPath(), "cyleno-flr", restoreSessionId.ToString("N"));
            foreach (XElement file in RestorePoint(oibId).Elements("File"))
            {
                string path = Path.Combine(mountPoint, ((string)file.Attribute("Path")).Replace('/', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, new byte[(int)file.Attribute("Size")]);
            }
            session.SetAttributeValue("MountPoint", mountPoint);
            return new CFLRMountResult { MountPoint = mountPoint }.Serial();
        }

        public void Unmount(Guid restoreSessionId)
        {
            XElement session = RestoreSession(restoreSessionId);
            string mountPoint = (string)session.Attribute("MountPoint");
            if (mountPoint == null)
                throw ExceptionFactory.Create("Restore session [{0}] has nothing mounted.", restoreSessionId);
            if (Directory.Exists(mountPoint))
                Directory.Delete(mountPoint, true);
            session.SetAttributeValue("MountPoint", null);
        }

        /// <summary>
        /// Registers an agent for the session with a new login and password on the first free port from AgentPort.
        /// </summary>
        public void StartSrvAgent(Guid restoreSessionId, out string srvLogin, out string srvPwd, out int portNumber)
        {
            XElement session = RestoreSession(restoreSessionId);
            if (session.Attribute("AgentPort") != null)
                throw ExceptionFactory.Create("The agent of restore session [{0}] runs already.", restoreSessionId);
            var secret = new byte[12];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(secret);
            srvLogin = "flr-" + restoreSessionId.ToString("N").Substring(0, 8);
            srvPwd = Convert.ToBase64String(secret);
            portNumber = Enumerable.Range((int)Data.Attribute("AgentPort"), 100)
                .First(port => !Data.Elements("RestoreSession").Any(s => (int?)s.Attribute("AgentPort") == port));
            session.SetAttributeValue("AgentPort", portNumber);
        }

        public void StopSrvAgent(Guid restoreSessionId)
        {
            XElement session = RestoreSession(restoreSessionId);
            if (session.Attribute("AgentPort") == null)
                throw ExceptionFactory.Create("Restore session [{0}] has no agent running.", restoreSessionId);
            session.SetAttributeValue("AgentPort", null);
        }

        /// <summary>
        /// Restores the restore point's files under the spec's path; the job fails when none is there.
        /// </summary>
        public Guid StartFileLevelRestoreJob(string flrSpec)
        {
            CFileLevelRestoreSpec spec = CFileLevelRestoreSpec.Unserial(flrSpec);
            XElement point = RestorePoint(spec.OibId);
            string prefix = spec.Path.Trim('/');
            string[] files = point.Elements("File").Select(f => (string)f.Attribute("Path"))
                .Where(p => prefix.Length == 0 || p == prefix || p.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase)).ToArray();
            var id = Guid.NewGuid();
            Data.Add(new XElement("RestoreJob", new XAttribute("Id", id), new XAttribute("State", files.Length > 0 ? "Success" : "Failed"),
                new XElement("Log", new XAttribute("Usn", 1), string.Format("Restoring [{0}] from {1} of {2:u}", spec.Path, (string)point.Attribute("Vm"), (DateTime)point.Attribute("Time"))),
                files.Select((f, i) => new XElement("FileLog", new XAttribute("Usn", i + 1), f)),
                new XElement("Log", new XAttribute("Usn", 2), files.Length > 0 ? string.Format("Restored {0} file(s)", files.Length) : "No file matches the path")));
            return id;
        }

        /// <summary>
        /// The job's state and its log and file log records after logUsn and fileLogUsn.
        /// </summary>
        public string GetRestoreJobInfo(Guid restoreSessionId, long logUsn, long fileLogUsn)
        {
            XElement job = Data.Elements("RestoreJob").FirstOrDefault(j => (Guid)j.Attribute("Id") == restoreSessionId);
            if (job == null)
                throw ExceptionFactory.Create("Restore job [{0}] is not found.", restoreSessionId);
            XElement[] log = job.Elements("Log").Where(l => (long)l.Attribute("Usn") > logUsn).ToArray();
            XElement[] fileLog = job.Elements("FileLog").Where(l => (long)l.Attribute("Usn") > fileLogUsn).ToArray();
            return new CFLRJobInfo
            {
                State = (string)job.Attribute("State"),
                LogUsn = log.Select(l => (long)l.Attribute("Usn")).DefaultIfEmpty(logUsn).Max(),
                FileLogUsn = fileLog.Select(l => (long)l.Attribute("Usn")).DefaultIfEmpty(fileLogUsn).Max(),
                Log = log.Select(l => l.Value).ToArray(),
                FileLog = fileLog.Select(l => l.Value).ToArray(),
            }.Serial();
        }

        public bool LocalPathExists(string path, bool isDir, out ulong size)
        {
            size = 0;
            if (isDir)
                return Directory.Exists(path);
            var file = new FileInfo(path);
            if (file.Exists)
                size = (ulong)file.Length;
            return file.Exists;
        }

        public bool IsVssCredsExists(Guid oibId, out string guestName)
        {
            guestName = (string)RestorePoint(oibId).Attribute("GuestUser");
            return guestName != null;
        }

        public Guid CreateLease(TimeSpan ttl, Guid sessionId)
        {
            RestoreSession(sessionId);
            var id = Guid.NewGuid();
            Data.Add(new XElement("Lease", new XAttribute("Id", id), new XAttribute("SessionId", sessionId), new XAttribute("Ttl", ttl),
                new XAttribute("Expires", DateTime.UtcNow + ttl)));
            return id;
        }

        public void KeepAlive(Guid leaseId)
        {
            XElement lease = Lease(leaseId);
            lease.SetAttributeValue("Expires", DateTime.UtcNow + (TimeSpan)lease.Attribute("Ttl"));
        }

        public TimeSpan GetTTL(Guid leaseId) { return (DateTime)Lease(leaseId).Attribute("Expires") - DateTime.UtcNow; }

        public void DestroyLease(Guid leaseId) { Lease(leaseId).Remove(); }

        /// <summary>
        /// An expired lease is dropped when next asked for.
        /// </summary>
        private XElement Lease(Guid leaseId)
        {
            XElement lease = Data.Elements("Lease").FirstOrDefault(l => (Guid)l.Attribute("Id") == leaseId);
            if (lease == null)
                throw ExceptionFactory.Create("Lease [{0}] is not found.", leaseId);
            if ((DateTime)lease.Attribute("Expires") < DateTime.UtcNow)
            {
                lease.Remove();
                throw ExceptionFactory.Create("Lease [{0}] has expired.", leaseId);
            }
            return lease;
        }

        private XElement RestoreSession(Guid id)
        {
            XElement session = Data.Elements("RestoreSession").FirstOrDefault(s => (Guid)s.Attribute("Id") == id);
            if (session == null || (string)session.Attribute("State") != "Open")
                throw ExceptionFactory.Create("Restore session [{0}] is not open.", id);
            return session;
        }

        private XElement RestorePoint(Guid id)
        {
            XElement point = Data.Elements("RestorePoint").FirstOrDefault(rp => (Guid)rp.Attribute("Id") == id);
            if (point == null)
                throw ExceptionFactory.Create("Restore point [{0}] is not found.", id);
            return point;
        }
    }
}
