/*
 * Runs the off-host validation, CHvValidateSubmission.Process, over hosts described in an XML
 * inventory file. WithInventory writes that file to a temp path and announces it through the
 * CYLENO_HV_INVENTORY environment variable. Run builds the run for the off-host 'off', counts
 * HostValidated events and loads SerialXmlReport; Volume, Notes and Record then pick results out
 * of the report and out of the task log kept in _run. The variable is process-wide, so the class
 * belongs to the 'OffhostValidation inventory' collection, whose tests xUnit runs one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Cyleno.Backup.Core;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Backup.ProxyProvider;
using OffhostValidationTools;
using Xunit;

namespace CylenoBackup.Tests.OffhostValidationRun
{
    /// <summary>
    /// The validation run (CHvValidateSubmission.Process) over stand-in hosts described by an inventory written here.
    /// </summary>
    [Collection("OffhostValidation inventory")]
    public class CHvValidateSubmissionTests
    {
        /// <summary>
        /// Provider ids: Sys is a system provider, HwA is the hardware provider the off-host also
        /// has, and HwB is one the off-host lacks.
        /// </summary>
        private const string Sys = "b5946137-7b9f-4925-af80-51abd60b20d5";
        private const string HwA = "3a0b6f1e-5d8c-4a7e-9c21-7f40e2d1a001";
        private const string HwB = "7d2c9e40-1b3a-4c5d-8e6f-90a1b2c3d003";

        /// <summary>
        /// Volumes is a list of mount points joined by ';', or '*'. Values go unescaped into
        /// single-quoted attributes, so they must not contain a quote.
        /// </summary>
        private static string Provider(string id, string type, string volumes)
        {
            return string.Format("<Provider Id='{0}' Name='P {0}' Type='{1}' Volumes='{2}'/>", id, type, volumes);
        }

        /// <summary>
        /// The Files path places the VM on the volume whose mount point it starts with.
        /// </summary>
        private static string Vm(string id, string path)
        {
            return string.Format("<Vm Id='{0}'><Files Path='{1}'/></Vm>", id, path);
        }

        /// <summary>
        /// A host that passes: HwA covers E:\, where vm1 lives, so E:\ is tested, while C:\ holds
        /// no VM and is skipped. Two tests use this host.
        /// </summary>
        private static readonly string HvOk = "<Host Name='hvok'>" + Provider(Sys, "System", "*") + Provider(HwA, "Hardware", @"E:\")
            + @"<Volume MountPoint='C:\'/><Volume MountPoint='E:\'/>" + Vm("vm1", @"E:\VMs\vm1") + "</Host>";

        /// <summary>
        /// xUnit builds a new instance for each test, so _run and _validated start empty every
        /// time; _run stays set after Run for the task-log checks.
        /// </summary>
        private CHvValidateSubmission _run;
        private int _validated;

        /// <summary>
        /// Validates the named hosts against the off-host "off" (which has provider HwA) and returns the XML report.
        /// </summary>
        private XmlDocument Run(string hosts, params string[] names)
        {
            // Process runs while the inventory file exists; the report is read after the file is
            // gone.
            WithInventory(hosts, delegate
            {
                // Every name, including 'off', must match a Host in the inventory.
                _run = new CHvValidateSubmission(CHost.Get("off"), names.Select(CHost.Get).ToArray());
                _run.HostValidated += delegate { _validated++; };
                _run.Process();
            });
            XmlDocument report = new XmlDocument();
            report.LoadXml(_run.SerialXmlReport);
            return report;
        }

        private static void WithInventory(string hosts, Action action)
        {
            string inventory = Path.GetTempFileName();
            // The off-host 'off' carries HwA for all volumes and is also listed as a proxy.
            File.WriteAllText(inventory, "<Inventory><Host Name='off' Role='Proxy'>" + Provider(HwA, "Hardware", "*") + "</Host>"
                + hosts + "<Proxy Name='off' Host='off'/></Inventory>");
            Environment.SetEnvironmentVariable("CYLENO_HV_INVENTORY", inventory);
            try
            {
                action();
            }
            finally
            {
                // The variable is cleared and the file deleted in finally, so a failing run leaves
                // no inventory behind for the next test.
                Environment.SetEnvironmentVariable("CYLENO_HV_INVENTORY", null);
                File.Delete(inventory);
            }
        }

        private static string Volume(XmlDocument report, string host, string mountPoint)
        {
            // Returns 'Result: Details' for one host's volume, for example 'ESucceeded: [TBD] Test
            // was completed'.
            XmlElement volume = (XmlElement)report.SelectSingleNode(string.Format("/COffhostValidationReport/Hosts/Host[@Name='{0}']/Volumes/Volume[@MountPoint='{1}']", host, mountPoint));
            return volume.GetAttribute("Result") + ": " + volume.GetAttribute("Details");
        }

        private static string[] Notes(XmlDocument report, string host)
        {
            // Returns each note as 'Type: Msg', or an empty array when the host has no notes.
            return report.SelectNodes(string.Format("//Host[@Name='{0}']/Notes/Note", host)).Cast<XmlElement>()
                .Select(n => n.GetAttribute("Type") + ": " + n.GetAttribute("Msg")).ToArray();
        }

        private CTaskLogRecord Record(string titlePart)
        {
            // USN 0 exports every record, and Single requires the title part to match exactly one
            // of them.
            return _run.TaskLog.ExportUpdates(0).UpdatedRecords.Single(r => r.Title.Contains(titlePart));
        }

        [Fact]
        public void RunOverThreeHostsReportsEachHostsOutcome()
        {
            // hvok passes. hvnohw has only the system provider, so each of its volumes warns and
            // its disk gets a note. hvfail's snapshot fails with the error text set on its volume.
            XmlDocument report = Run(HvOk
                + "<Host Name='hvnohw'>" + Provider(Sys, "System", "*") + "<Disk DeviceId='PD1' Name='NetApp LUN' Inquiry='NETAPP  LUN C-Mode      9111'/>"
                + @"<Volume MountPoint='C:\'/><Volume MountPoint='D:\'/>" + Vm("vm2", @"D:\VMs\vm2") + "</Host>"
                + "<Host Name='hvfail'>" + Provider(HwB, "Hardware", @"F:\") + @"<Volume MountPoint='F:\' SnapshotError='The array {3PAR-01} is busy.'/>"
                + Vm("vm3", @"F:\VMs\vm3") + "</Host>",
                "hvok", "hvnohw", "hvfail");

            Assert.Equal("off", report.SelectSingleNode("/COffhostValidationReport/Offhost/@Name").Value);
            Assert.Equal(@"ESucceeded: [TBD] Volume skipped, VM's on volume was not found.", Volume(report, "hvok", @"C:\"));
            Assert.Equal("ESucceeded: [TBD] Test was completed", Volume(report, "hvok", @"E:\"));
            Assert.Empty(Notes(report, "hvok"));
            Assert.Equal("EWarning: [TBD] Hardware vss provider was not found on host.", Volume(report, "hvnohw", @"C:\"));
            Assert.Equal("EWarning: [TBD] Hardware vss provider was not found on host.", Volume(report, "hvnohw", @"D:\"));
            Assert.Equal(new[] { "EWarning: [TBD][hvnohw] To see supported vss providers for disk 'NetApp LUN' go to http://www.vendor.example" }, Notes(report, "hvnohw"));
            Assert.Equal("EFailed: The array {3PAR-01} is busy.", Volume(report, "hvfail", @"F:\"));
            // HostValidated is raised once per host.
            Assert.Equal(3, _validated);

            CTaskLogUpdates log = _run.TaskLog.ExportUpdates(0);
            Assert.Equal("[TBD] Start validation.", log.UpdatedRecords.First().Title);
            Assert.Equal("[TBD] Validation was finished.", log.UpdatedRecords.Last().Title);
            // When the run ends, no record is left in progress.
            Assert.DoesNotContain(log.UpdatedRecords, r => r.Status == ETaskLogRecordStatus.EInProgress);
            // Exporting from the returned UpdateUSN gives only newer records, and there are none.
            Assert.Empty(_run.TaskLog.ExportUpdates(log.UpdateUSN).UpdatedRecords);
            Assert.Equal(ETaskLogRecordStatus.ESuccess, Record(@"[hvok] Importing snapshot volume 'E:\'").Status);
            CTaskLogRecord noHw = Record("[hvnohw] Getting volumes for test snapshot.");
            Assert.Equal(ETaskLogRecordStatus.EWarning, noHw.Status);
            Assert.Equal("[TBD] Hardware vss provider was not found on host.", noHw.Description);
            CTaskLogRecord failed = Record(@"[hvfail] Creating snapshot volume 'F:\'");
            Assert.Equal(ETaskLogRecordStatus.EFailed, failed.Status);
            Assert.Equal("The array {3PAR-01} is busy.", failed.Description);

            // The tester tool ran on the host from its uploaded copy (its log is there) and was removed afterwards.
            string upload = Path.Combine(Path.GetTempPath(), "CylenoHvHosts", "hvok", "Upload");
            // The tester tool is removed from the host's upload folder after the run, and its log
            // stays behind.
            Assert.False(File.Exists(Path.Combine(upload, "CylenoOffhostTester.exe")));
            Assert.Contains("Call 'BeginSnapshot'", File.ReadAllText(Path.Combine(upload, "CylenoOffhostTester.exe.log")));
        }

        [Fact]
        public void PlanningTestsOnlyVolumesWithVmsOrCsvThatHaveAHardwareProvider()
        {
            // On hvplan, C:\ has no VM and is skipped; the shared volume and E:\ are covered by
            // HwA and tested; G:\ has a VM but no hardware provider; L:\ is covered by HwB, which
            // the off-host lacks; and vm4 lies on H:\, which is not a volume of the host.
            XmlDocument report = Run("<Host Name='hvplan'>" + Provider(Sys, "System", "*")
                + Provider(HwA, "Hardware", @"E:\;C:\ClusterStorage\Volume1\") + Provider(HwB, "Hardware", @"L:\")
                + @"<Volume MountPoint='C:\'/><Volume MountPoint='C:\ClusterStorage\Volume1\'/><Volume MountPoint='E:\'/>"
                + @"<Volume MountPoint='G:\'/><Volume MountPoint='L:\'/>"
                + Vm("vm1", @"E:\VMs\vm1") + Vm("vm2", @"G:\VMs\vm2") + Vm("vm3", @"L:\VMs\vm3") + Vm("vm4", @"H:\VMs\vm4") + "</Host>"
                + "<Host Name='hvfs'>" + Provider(HwB, "Fileshare", "*") + @"<Volume MountPoint='D:\'/>" + Vm("vm5", @"D:\VMs\vm5") + "</Host>",
                "hvplan", "hvfs");

            Assert.Equal(@"ESucceeded: [TBD] Volume skipped, VM's on volume was not found.", Volume(report, "hvplan", @"C:\"));
            Assert.Equal("ESucceeded: [TBD] Test was completed", Volume(report, "hvplan", @"C:\ClusterStorage\Volume1\"));
            Assert.Equal("ESucceeded: [TBD] Test was completed", Volume(report, "hvplan", @"E:\"));
            Assert.Equal("EWarning: [TBD] Hardware vss provider was not found, but vm's are located on this volume.", Volume(report, "hvplan", @"G:\"));
            // A provider missing on the off-host fails the volume, and the result names both the
            // provider id and the off-host.
            Assert.Equal("EFailed: VSS provider '" + HwB + "' is not installed on off-host 'off'.", Volume(report, "hvplan", @"L:\"));
            // A VM on an unknown mount point becomes a note, not a volume result.
            Assert.Equal(new[] { @"EWarning: [TBD][hvplan] Volume by mount point 'H:\' was not found. VmId: 'vm4'." }, Notes(report, "hvplan"));

            // A fileshare provider alone still plans, but finds no hardware provider for the volume.
            Assert.Equal("EWarning: [TBD] Hardware vss provider was not found, but vm's are located on this volume.", Volume(report, "hvfs", @"D:\"));
            CTaskLogRecord planned = Record("[hvfs] Getting volumes for test snapshot.");
            Assert.Equal(ETaskLogRecordStatus.EWarning, planned.Status);
            // The log record states that a fileshare provider was seen.
            Assert.Contains("Fileshare provider exists", planned.Description);
        }

        [Fact]
        public void UnreachableHostGetsAnErrorNoteAndTheRunGoesOn()
        {
            // hvdown cannot be reached, and hvok is validated after it.
            XmlDocument report = Run("<Host Name='hvdown' Unreachable='The RPC server is unavailable. {0x800706BA}'/>" + HvOk, "hvdown", "hvok");

            Assert.Equal(new[] { "EFailed: Failed to connect to host 'hvdown'. The RPC server is unavailable. {0x800706BA}" }, Notes(report, "hvdown"));
            // The host that could not be reached has no volume results, only the error note.
            Assert.Empty(report.SelectNodes("//Host[@Name='hvdown']/Volumes/Volume"));
            Assert.Equal(ETaskLogRecordStatus.EFailed, Record("[hvdown] Collecting vss providers.").Status);
            Assert.Equal(ETaskLogRecordStatus.EWarning, Record("[hvdown] Processing finished with errors.").Status);
            Assert.Equal("ESucceeded: [TBD] Test was completed", Volume(report, "hvok", @"E:\"));
            // Both hosts raise HostValidated, including the one that could not be reached.
            Assert.Equal(2, _validated);
            Assert.Equal("[TBD] Validation was finished.", _run.TaskLog.ExportUpdates(0).UpdatedRecords.Last().Title);
        }

        [Fact]
        public void TesterOverAStartedTool_SnapshotsAndStopsTheToolOnDispose()
        {
            WithInventory(HvOk, delegate
            {
                CHost host = CHost.Get("hvok");
                // Uses the tool without the validation run: deploys the tester, starts it over RPC
                // on port 6160, and drives one snapshot.
                using (CProxyDeployer deployer = CProxyDeployer.Connect(host))
                {
                    CFileCommander files = deployer.DeployerService.CreateFileCommander();
                    string exe = Path.Combine(files.GetUploadDir(), "CylenoOffhostTester.exe");
                    files.UploadFile(Path.Combine(Path.GetDirectoryName(typeof(CylenoOffhostTester).Assembly.Location), "CylenoOffhostTester.exe"), exe);
                    CDeployerToolInvoker tool = new CDeployerToolCommander(CRpcInvoker.Connect(host.Name, host.GetConnPoints(), null, 6160)).StartTool("CylenoOffhostTester", exe);

                    using (CylenoOffhostTester tester = new CylenoOffhostTester(tool))
                        tester.RemoveSnapshot(tester.BeginSnapshot(@"E:\", new Guid(HwA)));

                    Assert.Contains("is not running", Assert.ThrowsAny<Exception>(() => tool.Call("GetSnapshotState", new CInvokeInputArg())).Message);
                    // The uploaded copy of the tester is removed here.
                    files.DeleteFile(exe);
                }
            });
        }
    }
}
