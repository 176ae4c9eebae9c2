/*
 * Drives the collector's client proxy against a backup server on localhost. Most tests get an
 * IVbSrvService from Service on a port of their own, open a session, and reach the license,
 * config, job management, security, hierarchy and file-restore services through it. Refusals from
 * the server reach the tests as CAppException. The effect of each step on server state is checked
 * by the next call in the same test, so the order of calls within a test carries the meaning. One
 * test feeds CVbSrvInvoker directly from a raw CStubServer session, and one checks that a wrong
 * password surfaces as UnauthorizedAccessException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using Cyleno.Backup.Common;
using Cyleno.Backup.EnterpriseCollector._65;
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Backup.Model;
using Cyleno.Backup.ServerStub;
using Cyleno.Common.Remoting;
using Xunit;

namespace CylenoBackup.Tests.EnterpriseCollector6
{
    /// <summary>
    /// The collector's sessions and services through CVbSrvServiceProxy.Create against the backup server stand-in (stubs/CylenoBackupServerStub,
    /// state from BackupServer.xml). Each test has a port, so a server, of its own.
    /// </summary>
    public class CVbSrvCollectorTests
    {
        /// <summary>
        /// Ids that the server's starting state must contain; a test that passes an id the server
        /// does not know gets a CAppException instead of the asserted result.
        /// </summary>
        private static readonly Guid FileJob = new Guid("b0000000-0000-4000-8000-000000000001");
        private static readonly Guid FailedSession = new Guid("c0000000-0000-4000-8000-000000000002");
        private static readonly Guid OldSession = new Guid("c0000000-0000-4000-8000-000000000001");
        private static readonly Guid FilePoint = new Guid("e0000000-0000-4000-8000-000000000001");
        private static readonly Guid SqlPoint = new Guid("e0000000-0000-4000-8000-000000000002");

        /// <summary>
        /// Every proxy connects as the same domain account for version 6.5 and only the password
        /// varies; WrongCredentials_AreRefused passes a different one to get the refusal.
        /// </summary>
        private static IVbSrvService Service(int port, string password = "Backup#2026")
        {
            return CVbSrvServiceProxy.Create("tests", "localhost", port, new NetworkCredential("backupadmin", password, "LAB"), new Version(6, 5));
        }

        [Fact]
        public void Connect_Session_EMInfo_KeepAlive_Close()
        {
            IVbSrvService service = Service(19401);
            Assert.Equal(new Version(6, 5, 0, 0), service.GetSrvVersion());
            IVbSrvSession session = service.OpenSession();
            Assert.NotEqual(Guid.Empty, session.SessionUID);
            session.GetLicenseService().SetEnterpriseServer(new CVbSrvEntServerInfo(true, "em01", "https://em01:9443"));
            // UpdateEMInfo after SetEnterpriseServer replaces what was set: GetEMInfo names em02,
            // not em01.
            session.UpdateEMInfo(new CEnterpriseManagerInfo { ServerName = "em02", Url = "https://em02:9443" });
            Assert.Equal("em02", ((CEnterpriseManagerInfo)session.GetEMInfo()).ServerName);
            session.ClientSponsor.KeepAlive();
            session.Close();
            // Once the session is closed, even reading SessionUID fails, so the proxy cannot be
            // used again after Close.
            Assert.Throws<CAppException>(() => session.SessionUID);
        }

        [Fact]
        public void DbExport_RowsAndDeletionsInUsnRange()
        {
            IVbSrvDbExporter exporter = Service(19402).OpenSession().CreateDbExporter();
            // 115 is the highest change number in the server's data; the range 100 to 110 asked
            // for below lies under it.
            Assert.Equal(115UL, exporter.HighestUsn);
            Assert.Equal(new Guid("7d1e8a52-3f0c-4b8e-9a61-2c5d0f4e9b13"), exporter.DbInstanceUid);
            // The server runs on this machine, so the offset it reports must equal the local
            // offset at the current time.
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now), exporter.UtcOffset);
            // Asks BObjects for changes with usn from 100 to 110; display_name, the column in the
            // third argument, is present in the table read below for the two changed rows, fs01
            // and fs02.
            IVbSrvDbTableExporter feeder = exporter.GetTableDataFeeder("BObjects", new[] { "name", "usn" }, new[] { "display_name" }, 100, 110);
            DataTable table = feeder.GetUpdatedOrChangedData();
            Assert.Equal(new[] { "fs01 (Vm)", "fs02 (Vm)" }, table.Rows.Cast<DataRow>().Select(r => (string)r["display_name"]));
            // One object deleted within the same range is reported apart from the changed rows.
            Assert.Equal(new[] { new Guid("d0000000-0000-4000-8000-000000000103") }, feeder.GetDeletedObjects());
            ((IDisposable)feeder).Dispose();
            // Disposing the feeder releases it, so any later call on it fails.
            Assert.Throws<CAppException>(() => feeder.GetDeletedObjects());
            // The exporter has a lifetime of its own: it is kept alive through its own sponsor and
            // closed separately from the session.
            exporter.ClientSponsor.KeepAlive();
            exporter.Close();
        }

        [Fact]
        public void DbExport_EmptyUsnRange_GivesNoRows()
        {
            IVbSrvDbExporter exporter = Service(19403).OpenSession().CreateDbExporter();
            ulong highest = exporter.HighestUsn;
            // A lower bound one above the upper bound is an empty range; for example, it is 116 to
            // 115 when HighestUsn is 115.
            IVbSrvDbTableExporter feeder = exporter.GetTableDataFeeder("BObjects", new[] { "id", "usn" }, new string[0], highest + 1, highest);
            DataTable table = feeder.GetUpdatedOrChangedData();
            // Even with no rows, the table keeps the two requested columns, id and usn, because no
            // extra columns were asked for.
            Assert.Equal(2, table.Columns.Count);
            Assert.Empty(table.Rows);
            Assert.Empty(feeder.GetDeletedObjects());
        }

        [Fact]
        public void License_SetGetRevoke_EnterpriseServerSetReset()
        {
            IVbSrvSession session = Service(19404).OpenSession();
            IVbSrvLicenseService license = session.GetLicenseService();
            // A newly started server holds no licence, so the getter returns null rather than an
            // empty string.
            Assert.Null(license.GetLicense());
            license.SetLicense("opaque licence text");
            Assert.Equal("opaque licence text", license.GetLicense());
            license.RevokeLicense(new[] { "f0000000-0000-4000-8000-000000000001" });
            // Revoking the same id a second time fails, because the first call used it up.
            Assert.Throws<CAppException>(() => license.RevokeLicense(new[] { "f0000000-0000-4000-8000-000000000001" }));
            license.SetEnterpriseServer(new CVbSrvEntServerInfo(true, "em01", "https://em01:9443"));
            Assert.Equal("https://em01:9443", ((CEnterpriseManagerInfo)session.GetEMInfo()).Url);
            license.ResetEnterpriseServer();
            // ResetEnterpriseServer clears the name to an empty string, while GetEMInfo still
            // returns an object.
            Assert.Equal("", ((CEnterpriseManagerInfo)session.GetEMInfo()).ServerName);
        }

        [Fact]
        public void Config_PortVersion_RetentionDropsOldSessions()
        {
            IVbSrvSession session = Service(19405).OpenSession();
            IVbSrvConfigService config = session.GetConfigService();
            Assert.Equal(9393, config.GetCatalogPort());
            Assert.Equal(new Version(6, 5, 0, 109), config.GetProductVersion());
            IVbSrvJobManagementService jobs = session.GetJobManagementService();
            // The old session is still known here, so the query answers false instead of failing.
            Assert.False(jobs.WouldTheFailedJobBeRetried(OldSession));
            config.SetJobSessionsRetention(12);
            // Once retention is set to 12, the server drops the old session, and asking about it
            // is refused.
            Assert.Throws<CAppException>(() => jobs.WouldTheFailedJobBeRetried(OldSession));
        }

        [Fact]
        public void JobControl_StartStopRetry_AndVerification()
        {
            IVbSrvJobManagementService jobs = Service(19406).OpenSession().GetJobManagementService();
            Assert.True(jobs.IsAvailable);
            // The file job's failed session is one the server would retry.
            Assert.True(jobs.WouldTheFailedJobBeRetried(FailedSession));
            Guid retry = jobs.RetryJob(FileJob);
            // While the retry session runs, starting the same job is refused.
            Assert.Throws<CAppException>(() => jobs.StartJob(FileJob));
            jobs.StopSession(retry);
            // Even after the retry session is stopped, a second retry of the job is refused.
            Assert.Throws<CAppException>(() => jobs.RetryJob(FileJob));
            jobs.StartFullBackupJob(FileJob);
            jobs.StopJob(FileJob);
            // Once the job is stopped, stopping it again is refused.
            Assert.Throws<CAppException>(() => jobs.StopJob(FileJob));
            jobs.DisableJobSchedule(FileJob);
            // EditBackupJob reflects the disabled schedule at once.
            Assert.False(((CDbBackupJobInfo)jobs.EditBackupJob(FileJob)).ScheduleEnabled);

            // A verification start time far in the past is refused; one at the current time is
            // accepted and returns the session id used below.
            Assert.Throws<CAppException>(() => jobs.StartDrvJob(FileJob, new DateTime(2020, 1, 1)));
            Guid drv = jobs.StartDrvJob(FileJob, DateTime.Now);
            // The restore point passed must be one the server accepts for this job and session:
            // SqlPoint is refused, FilePoint is accepted.
            Assert.Throws<CAppException>(() => jobs.StartDrvOib(FileJob, drv, SqlPoint, true, false));
            Guid task = jobs.StartDrvOib(FileJob, drv, FilePoint, true, false);
            jobs.StopDrvOib(task);
            jobs.StopDrvSession(drv, "checked");
            // The verification session can be stopped only once; a second stop fails.
            Assert.Throws<CAppException>(() => jobs.StopDrvSession(drv, "again"));
        }

        [Fact]
        public void JobControl_UnknownJobId_IsRefused()
        {
            IVbSrvJobManagementService jobs = Service(19407).OpenSession().GetJobManagementService();
            var exc = Assert.Throws<CAppException>(() => jobs.StartJob(Guid.NewGuid()));
            // The test relies only on the phrase 'is not found' in the refusal message.
            Assert.Contains("is not found", exc.Message);
        }

        [Fact]
        public void JobEditing_UpdateCloneSchedule()
        {
            IVbSrvJobManagementService jobs = Service(19408).OpenSession().GetJobManagementService();
            // This job info is edited in place below and sent back through UpdateBackupJob and
            // CloneBackupJob.
            var info = (CDbBackupJobInfo)jobs.EditBackupJob(FileJob);
            var items = (CJobItem[])jobs.GetBackupJobObjects(FileJob);
            Assert.Equal(new[] { "fs01", "fs02" }, items.Select(i => i.Name));
            var repositories = (Dictionary<Guid, string>)jobs.GetBackupRepositoriesInfo();
            info.Name = "File servers (offsite)";
            // Repositories are keyed by id, so the target is picked by its display name; Single
            // fails if that name is absent or appears twice.
            info.RepositoryId = repositories.Single(r => r.Value == "Offsite NAS").Key;
            // Sending only the first item removes fs02 from the job, leaving one object.
            jobs.UpdateBackupJob(info, items.Take(1));
            Assert.Single((CJobItem[])jobs.GetBackupJobObjects(FileJob));
            info.Name = "File servers copy";
            jobs.CloneBackupJob(FileJob, info);
            // A second clone with the same name is refused.
            Assert.Throws<CAppException>(() => jobs.CloneBackupJob(FileJob, info));
            // The renamed job, the untouched SQL job and the new clone are all listed, in that
            // order.
            Assert.Equal(new[] { "File servers (offsite)", "SQL servers", "File servers copy" }, ((Dictionary<Guid, string>)jobs.GetJobs()).Values);

            DateTime next;
            var daily = new ScheduleOptions { Enabled = true, DailyTime = new TimeSpan(22, 30, 0) };
            Assert.True(jobs.TryToComputeNextJobRun(daily, null, out next));
            // Without an automatic schedule, the next run is the next 22:30 after now, at most one
            // day away.
            Assert.True(next > DateTime.Now && next <= DateTime.Now.AddDays(1) && next.TimeOfDay == daily.DailyTime);
            Assert.True(jobs.TryToComputeNextJobRun(daily, new CAutoScheduleOptions { Period = TimeSpan.FromHours(4) }, out next));
            // With a 4-hour period, the next run comes within 4 hours and must fall on minute 30,
            // the minute of the daily time; a next run at 13:30 passes, one at 13:00 would not.
            Assert.True(next > DateTime.Now && next <= DateTime.Now.AddHours(4) && next.Minute == 30);
            // A disabled schedule has no next run, so the method returns false.
            Assert.False(jobs.TryToComputeNextJobRun(new ScheduleOptions { Enabled = false }, null, out next));
        }

        [Fact]
        public void Security_CryptCredentials_ServerEncrypts()
        {
            // The server encrypts the password: the user name comes back as given, the stored
            // password differs from the plain one, and GetPassword recovers it.
            var creds = (CCredentials)Service(19409).OpenSession().GetSecurityService().CryptCredentials(@"LAB\svc", "s3cret", false, false);
            Assert.Equal(@"LAB\svc", creds.UserName);
            Assert.NotEqual("s3cret", creds.EncryptedPassword);
            Assert.Equal("s3cret", creds.GetPassword());
        }

        [Fact]
        public void Hierarchy_ServersChildrenFilter()
        {
            IVbSrvHierarchyBrowserService browser = Service(19410).OpenSession().GetHierarchyBrowserService();
            Guid view = browser.InitView(0);
            // Keeps the server's order, so each expected array below is in the order the server
            // returns.
            Func<IEnumerable, string[]> names = list => list.Cast<CHierarchyEntity>().Select(e => e.Name).ToArray();
            Assert.Equal(new[] { "esx01.lab.local", "hv01.lab.local" }, names(browser.GetServers(view)));
            // Children are requested by the server's id, srv-1, not by its display name.
            Assert.Equal(new[] { "Production", "sql01" }, names(browser.GetChildren(view, "srv-1")));
            // Filtering by the Vm type with the text 'FS' matches fs01 and fs02, so the text match
            // ignores case.
            Assert.Equal(new[] { "fs01", "fs02" }, names(browser.Filter(view, new ArrayList { HierarchyEntityTypes.Vm }, "FS")));
            // An empty type list and null text apply no filter, so all 7 entities come back.
            Assert.Equal(7, names(browser.Filter(view, new ArrayList(), null)).Length);
            // A view kind the server does not know is refused.
            Assert.Throws<CAppException>(() => browser.InitView(9));
        }

        [Fact]
        public void FileRestore_LeaseMountAgentJobChecks()
        {
            IVbSrvFileRestoreManagementService flr = Service(19411).OpenSession().GetFileRestoreService();
            var spec = new CFileLevelRestoreSpec { OibId = FilePoint, Path = "C/Shares/Finance" };
            Guid restore = flr.OpenRestoreSession(spec);
            // The file-restore service also serves leases, so the same proxy is cast to
            // IVbSrvLeaseService.
            var leases = (IVbSrvLeaseService)flr;
            Guid lease = leases.CreateLease(TimeSpan.FromMinutes(10), restore);
            leases.KeepAlive(lease);
            // Read right after KeepAlive, the time left on a 10-minute lease lies between 9 and 10
            // minutes, leaving room for the time the calls take.
            Assert.InRange(leases.GetTTL(lease), TimeSpan.FromMinutes(9), TimeSpan.FromMinutes(10));

            string mountPoint = ((CFLRMountResult)flr.Mount(restore, lease, FilePoint)).MountPoint;
            ulong size;
            // Files are checked through the mount point on the server side; win.ini inside the
            // mounted point holds 92 bytes.
            Assert.True(flr.LocalPathExists(Path.Combine(mountPoint, "C", "Windows", "win.ini"), false, out size));
            Assert.Equal(92UL, size);
            string login, password;
            int port;
            // The agent's connection details come back as out parameters: port 2500 and a
            // non-empty password.
            flr.StartSrvAgent(restore, out login, out password, out port);
            Assert.Equal(2500, port);
            Assert.False(string.IsNullOrEmpty(password));
            flr.StopSrvAgent(restore);
            flr.Unmount(restore);
            // After Unmount, the mount point itself no longer exists.
            Assert.False(flr.LocalPathExists(mountPoint, true, out size));

            string guest;
            // Guest credentials are known for the file restore point but not for the SQL one.
            Assert.True(flr.IsVssCredsExists(FilePoint, out guest));
            Assert.Equal(@"LAB\svc-vss", guest);
            Assert.False(flr.IsVssCredsExists(SqlPoint, out guest));

            Guid job = flr.StartFileLevelRestoreJob(spec);
            // Passing 0 and 0 returns the whole log and file log of the finished job.
            var info = (CFLRJobInfo)flr.GetRestoreJobInfo(job, 0, 0);
            Assert.Equal("Success", info.State);
            Assert.Equal(new[] { "C/Shares/Finance/budget.xlsx", "C/Shares/Finance/q4.docx" }, info.FileLog);
            // Passing the USNs from the previous answer asks only for later entries; the job has
            // finished, so both lists are empty.
            info = (CFLRJobInfo)flr.GetRestoreJobInfo(job, info.LogUsn, info.FileLogUsn);
            Assert.Empty(info.Log);
            Assert.Empty(info.FileLog);

            leases.DestroyLease(lease);
            flr.CloseRestoreSession(restore, true, "done");
            // With the lease destroyed and the restore session closed, mounting with them is
            // refused.
            Assert.Throws<CAppException>(() => flr.Mount(restore, lease, FilePoint));
        }

        [Fact]
        public void Invoker_ReplyWithoutMandatoryOutParam_Fails()
        {
            // Works without the proxy: a raw session from CStubServer and its remote caller feed
            // CVbSrvInvoker directly.
            ISession session = CStubServer.Connect("localhost", 19413).OpenSession();
            var invoker = new CVbSrvInvoker(session.GetRemoteCaller(), new Version(6, 5));
            CCallSpec callSpec = CCallSpec.Make(new CRemoteObjRef("Management.ISession", session.SessionUID), "get_SessionUID");
            // Declares an out parameter, rows, that the reply to get_SessionUID does not carry.
            callSpec.OutSpec.SetNonSerializedParam("rows", typeof(DataTable).FullName);
            var exc = Assert.Throws<CAppException>(() => invoker.Invoke(callSpec));
            // The invoker fails instead of returning without the parameter, and names it in
            // brackets.
            Assert.Contains("[rows]", exc.Message);
        }

        [Fact]
        public void WrongCredentials_AreRefused()
        {
            // Creating the proxy with the wrong password does not fail; the refusal comes with the
            // first remote call.
            IVbSrvService service = Service(19412, "wrong");
            Assert.Throws<UnauthorizedAccessException>(() => service.OpenSession());
            // The version query is refused as well, so it also needs valid credentials.
            Assert.Throws<UnauthorizedAccessException>(() => service.GetSrvVersion());
        }
    }
}
