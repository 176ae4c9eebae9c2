/*
 * Checks CSVServer against a fixed inventory: connecting and reading the version, walking from the
 * root host group through child group, cluster and host ids, listing and finding VMs, reading VM
 * and host details, and deleting a VM. The class shares one ScvmmConsoleFixture, whose constructor
 * runs before any test here connects. Each test opens its own CSVServer in a using block. Objects
 * are reached by resolving the Guid ids that groups, clusters and VMs hand out through the
 * server's Get and Find methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyleno.Backup.Common;
using Cyleno.Backup.HVAPI;
using Cyleno.Backup.HVAPI.SCVMM;
using Cyleno.Backup.Model;
using Xunit;

namespace CylenoBackup.Tests.HVAPI
{
    /// <summary>
    /// Connect, browse groups, hosts and clusters, list VMs, read their details and delete one, against the SCVMM
    /// stand-in and its inventory, stubs/System.Management.Automation/scvmm-data.xml.
    /// </summary>
    public class CSVServerTests : IClassFixture<ScvmmConsoleFixture>
    {
        private const string ServerName = "vmm01";
        /// <summary>
        /// 2^30 bytes, that is 1073741824; the disk sizes below are written as whole multiples of
        /// it.
        /// </summary>
        private const ulong GB = 1UL << 30;

        [Fact]
        public void Connect_ReadsServerVersion()
        {
            using (var server = new CSVServer(ServerName, null))
            {
                Assert.Equal(ServerName, server.ServerName);
                Assert.Equal("3.2.7510.0", server.Version);
            }
        }

        [Fact]
        public void Connect_WrongServerName_FailsWithItsMessage()
        {
            var ex = Assert.Throws<CScvmmException>(() => new CSVServer("vmm99", null));
            // The message says which step failed and quotes the server name that was given.
            Assert.Contains("Failed to determine SCVMM Server version", ex.Message);
            Assert.Contains("'vmm99'", ex.Message);
        }

        [Fact]
        public void Browse_RootGroupToGroupsHostsAndClusters()
        {
            using (var server = new CSVServer(ServerName, null))
            {
                CSVHostGroup root = server.GetRootGroup();
                Assert.True(root.IsRootGroup);
                // Child groups arrive as ids that are resolved one by one; keying by name fails if
                // two children share a name.
                Dictionary<string, CSVHostGroup> groups = root.ChildGroupRefs.Select(server.GetHostGroup).ToDictionary(g => g.Name);
                Assert.Equal(new[] { "Lab", "Prod", "ProdDR" }, groups.Keys.OrderBy(n => n));

                CSVHostGroup prod = groups["Prod"];
                // Prod has no hosts of its own; its hosts are reached only as nodes of its single
                // cluster.
                Assert.Empty(prod.ChildHostRefs);
                CSVCluster cluster = server.GetCluster(Assert.Single(prod.ChildClusterRefs));
                Assert.Equal(new[] { "hv01", "hv02" }, cluster.NodeNames);
                // NodeRefs is in the same order as NodeNames, so index 1 is hv02.
                Assert.Equal("hv02", server.GetHost(cluster.NodeRefs[1]).Name);
                Assert.Equal("Branch", server.GetHostGroupByID(Assert.Single(prod.ChildGroupRefs)).Name);

                // Lab holds a Hyper-V host and an ESX host: only the Hyper-V one counts, in the group and among all standalone hosts.
                Assert.Equal("hv04", server.GetHost(Assert.Single(groups["Lab"].ChildHostRefs)).Name);
                // Standalone hosts are those in no cluster, across all groups; the names are
                // sorted because the order of the refs is not asserted.
                Assert.Equal(new[] { "hv03", "hv04", "hv05" }, server.GetAllAloneHostsRefs().Select(id => server.GetHostByID(id).Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void ListVms_OfHostClusterGroupByNameVmIdAndRef()
        {
            using (var server = new CSVServer(ServerName, null))
            {
                CSVHostGroup prod = server.GetRootGroup().ChildGroupRefs.Select(server.GetHostGroup).Single(g => g.Name == "Prod");
                // Even without recursion, the group's VMs include those on its cluster's nodes:
                // local01 runs on hv01 but is not clustered.
                Assert.Equal(new[] { "local01", "sql01", "web01" }, Names(server.GetHostGroupVms(prod.ID, false)));
                // Recursive: the group and its child Branch, not the sibling ProdDR whose path starts with the same text.
                Assert.Equal(new[] { "app01", "ghost01", "local01", "sql01", "web01" }, Names(server.GetHostGroupVms(prod.ID, true)));

                CSVCluster cluster = server.GetCluster(prod.ChildClusterRefs[0]);
                // The cluster lists only clustered VMs, so local01 is absent.
                Assert.Equal(new[] { "sql01", "web01" }, Names(cluster.GetAllClusteredVMs()));
                CSVHost hv01 = server.GetHost(cluster.NodeRefs[0]);
                Assert.Equal(new[] { "local01" }, Names(hv01.GetVMs()));
                // GetVMs gives only the host's VMs that are not clustered; GetAllVMs adds the
                // clustered sql01 that the host runs.
                Assert.Equal(new[] { "local01", "sql01" }, Names(hv01.GetAllVMs()));

                // ghost01 is missing: it is found by name only when the second argument is true,
                // and it is not found by its VM id.
                Assert.Empty(server.FindVmsByName("ghost01", false));
                CSVVM ghost = Assert.Single(server.FindVmsByName("ghost01", true));
                Assert.Equal(EVMStatus.Missing, ghost.Status);
                Assert.Empty(server.FindVmsByVmId(new CHvVmID(ghost.VMID)));

                // Name lookup ignores case.
                CSVVM sql = Assert.Single(server.FindVmsByName("SQL01", false));
                // Looking up by VM id gives back the same object id as the name lookup.
                Assert.Equal(sql.ID, Assert.Single(server.FindVmsByVmId(new CHvVmID(sql.VMID))).ID);
                Assert.Equal("sql01", server.GetVmByRef(sql.ID).Name);
            }
        }

        [Fact]
        public void Details_VmDisksAndParents_HostInventory()
        {
            using (var server = new CSVServer(ServerName, null))
            {
                CSVVM sql = server.FindVmsByName("sql01", false).Single();
                var vhds = new List<string>();
                sql.GetDiskInfos(vhds, out ulong used, out ulong provisioned);
                // Used is 5 + 10 + 20 = 35 GB, which is 37580963840 bytes; provisioned is 40 + 20
                // = 60 GB, which is 64424509440 bytes. Two VHD paths are listed.
                Assert.Equal((5 + 10 + 20) * GB, used);
                Assert.Equal((40 + 20) * GB, provisioned);
                Assert.Equal(new[] { @"C:\ClusterStorage\Volume1\sql01\ws2012r2-base.vhdx", @"C:\ClusterStorage\Volume1\sql01\sql01-data.vhdx" }, vhds);
                Assert.Equal(CSVVMDisk.EBusType.ESCSI, sql.Disks[1].BusType);
                // TotalSize equals the used size from GetDiskInfos.
                Assert.Equal(used, sql.TotalSize);
                Assert.True(sql.FindParentClusterRef(out Guid clusterId));
                Assert.Equal("hvclu01", server.GetCluster(clusterId).Name);
                // The host id stored on the VM matches the id of the host object it resolves to.
                Assert.Equal(sql.GetVmHostVmmId(), sql.ParentHost.ID);
                Assert.Equal(EArchitecture.EAMD64, sql.OperatingSystem.Architecture);

                CSVVM app = server.FindVmsByName("app01", false).Single();
                Assert.False(app.FindParentClusterRef(out _));
                // For a VM in no cluster, the Safe name method returns 'n/a' rather than failing.
                Assert.Equal("n/a", app.SafeParentClusterName());
                Assert.Equal("hv03", app.SafeVmHostName());
                // local01 reports no operating system.
                Assert.True(server.FindVmsByName("local01", false).Single().OperatingSystem.IsNone());
                Assert.Equal("Disk 2", server.FindVmsByName("web01", false).Single().PassThrougthDisks.Single().Name);

                CSVHost hv01 = sql.ParentHost;
                // Host inventory covers CPU count and use, OS version, the one clustered disk, and
                // the cluster shared volume, whose mount point is also the host's VM path.
                Assert.Equal(32, hv01.CPUInfo.LogicalCPUCount);
                Assert.Equal(41, hv01.CPUInfo.CPUUtilization);
                Assert.Equal(new Version(6, 3, 9600), hv01.OperatingSystem.OSVersion);
                Assert.Equal("Cluster Disk 1", hv01.HostDisks.Single(d => d.IsClustered).ClusterDisk.ResourceName);
                Assert.Equal(new[] { @"C:\ClusterStorage\Volume1" }, hv01.HostVolumes.Single(v => v.IsClusterSharedVolume).MountPoints);
                Assert.Equal(new[] { @"C:\ClusterStorage\Volume1" }, hv01.VMPaths);
            }
        }

        [Fact]
        public void DeleteVm_RemovesItFromTheServer()
        {
            using (var server = new CSVServer(ServerName, null))
            {
                CSVVM vm = Assert.Single(server.FindVmsByName("retired-vm", false));
                server.DeleteVm(vm);
                // A deleted VM is not kept as a missing one: even the search that includes missing
                // VMs finds nothing.
                Assert.Empty(server.FindVmsByName("retired-vm", true));
                Assert.Null(server.FindVmByRef(vm.ID));
            }
        }

        [Fact]
        public void VmNotThere_FindGivesNull_GetFailsWithItsMessage()
        {
            using (var server = new CSVServer(ServerName, null))
            {
                Guid unknown = Guid.NewGuid();
                Assert.Null(server.FindVmByRef(unknown));
                // Find returns null for an absent VM, while Get throws CAppException with this
                // message.
                Assert.Equal("Object was not found", Assert.Throws<CAppException>(() => server.GetVmByRef(unknown)).Message);
                Assert.Empty(server.FindVmsByName("no-such-vm", true));
            }
        }

        [Fact]
        public void ConnectionInfo_WithTheSameHostTypeAndCredentials_FindsTheSameDictionaryEntry()
        {
            var connections = new Dictionary<CHvConnectionInfo, string> { { new CHvConnectionInfo(CDBHost.EType.ScvmmServer, ServerName, null, HvRootServerTypes.Scvmm), "open" } };
            // A separately built instance with equal host type, name, credentials and root type
            // finds the same entry, so the key compares by value.
            Assert.True(connections.ContainsKey(new CHvConnectionInfo(CDBHost.EType.ScvmmServer, ServerName, null, HvRootServerTypes.Scvmm)));
            // Changing the host type and the root type gives a different key.
            Assert.False(connections.ContainsKey(new CHvConnectionInfo(CDBHost.EType.HypervServer, ServerName, null, HvRootServerTypes.StandaloneHost)));
        }

        private static string[] Names(IEnumerable<CSVVM> vms)
        {
            // Sorted so that the assertions do not depend on the order in which the server returns
            // VMs.
            return vms.Select(vm => vm.Name).OrderBy(n => n).ToArray();
        }
    }
}
