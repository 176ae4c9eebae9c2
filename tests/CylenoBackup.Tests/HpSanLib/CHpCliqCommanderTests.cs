using System;
using System.Linq;
using Cyleno.Backup.HpSanLib;
using Xunit;

namespace CylenoBackup.Tests.HpSanLib
{
    /// <summary>
    /// Connecting, reading, existence checks, iSCSI servers and snapshots over SSH against the CLIQ stand-in that
    /// stubs/FakeCliq/start.sh starts (127.0.0.1:16022, user cliq, password cliq, array state from stubs/FakeCliq/san.xml).
    /// </summary>
    public class CHpCliqCommanderTests
    {
        private const string Host = "127.0.0.1";
        private const string Login = "cliq";
        private const string Password = "cliq";
        private const string Cluster = "Cluster1";

        private static CHpCliqCommander Connect()
        {
            return CHpCliqCommander.Connect(Host, Login, Password);
        }

        private static string NewName(string prefix)
        {
            // Prefix plus the first 8 hex digits of a new Guid; for example, 'srv' with '3f9a1c07'
            // gives 'srv3f9a1c07', so reruns do not collide with leftover objects.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void Connect_FirstAddressThatAnswersWins_AndReconnects()
        {
            // Nothing listens on 127.0.0.2:16022: the stand-in binds 127.0.0.1 only.
            using (CHpCliqCommander cliq = CHpCliqCommander.Connect(new[] { "127.0.0.2", Host }, Login, Password))
            {
                // The read after ReConnect shows the renewed connection works.
                cliq.ReConnect();
                Assert.Equal("NODE-A", cliq.GetNsmInfo().Name);
            }
        }

        [Fact]
        public void Connect_WrongPassword_FailsWithAuthenticationMessage()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => CHpCliqCommander.Connect(Host, Login, "wrong"));
            // The message names the host and the login and ends with the reason.
            Assert.Equal("Failed to connect to host 127.0.0.1, login cliq: user authentication failed.", ex.Message);
        }

        [Fact]
        public void GetGroupInfoRecursive_KeepsRefreshedNodes_AndReadsNodeAndJobs()
        {
            using (CHpCliqCommander cliq = Connect())
            {
                // Snapshots are found through the recursive group tree: cluster, then volume, then
                // snapshot.
                CHpClusterInfo cluster = CHpClusterInfo.FindByName(Cluster, cliq.GetGroupInfoRecursive().Clusters);
                Assert.Equal("Vol1_SS_1", cluster.GetVolumeByName("Vol1").FindSnapshotByName("Vol1_SS_1").Name);
                Assert.Equal("10.30.0.11", cliq.GetNsmInfo().Eth1IP);
                // Jobs are looked up by the server's IP address; that server has exactly one job.
                CHpJobInfo job = cliq.GetServerJobsInfo("10.20.0.50").Jobs.Single();
                Assert.True(job.IsCompleted && job.IsSuccess && job.IsVmwareIntegration);
            }
        }

        [Fact]
        public void ExistenceChecks_AreFalseOnlyForMissingObjects()
        {
            using (CHpCliqCommander cliq = Connect())
            {
                Assert.True(cliq.IsVolumeExist("Vol1"));
                Assert.False(cliq.IsVolumeExist("NoSuchVolume"));
                // Existence checks return false only for names that are absent, not for objects
                // that exist.
                Assert.True(cliq.IsSnapshotExistAndNotDeleting("Vol1_SS_1"));
                Assert.False(cliq.IsSnapshotExist("NoSuchSnapshot"));
            }
        }

        [Fact]
        public void Servers_CheckOrCreateByIqn_AssignUnassign_Delete()
        {
            string server = NewName("srv");
            string iqn = "iqn.1991-05.com.microsoft:" + server;
            using (CHpCliqCommander cliq = Connect())
            {
                cliq.CheckOrCreateServer(server, false, iqn);
                cliq.CheckOrCreateServer(server + "b", false, iqn);
                // Two calls with different names but the same IQN leave exactly one server with
                // that IQN.
                Assert.Single(cliq.GetServerInfo().Servers, s => s.Iqn == iqn);

                cliq.AssignVolumeToServer("Vol2", server);
                // Assigning adds a permission whose AuthGroup is the server name; unassigning
                // removes it again.
                Assert.Contains(cliq.GetVolumeInfo("Vol2", Cluster).Permissions, p => p.AuthGroup == server);
                cliq.UnassignVolumeToServer("Vol2", server);
                Assert.DoesNotContain(cliq.GetVolumeInfo("Vol2", Cluster).Permissions, p => p.AuthGroup == server);

                cliq.DeleteServer(server);
                // Deleting by the first name leaves no server with the IQN, so the second call did
                // not add a server of its own.
                Assert.Null(cliq.GetServerInfo().FindServerByIqn(iqn));
            }
        }

        [Fact]
        public void Snapshots_CreateClone_KeptAcrossConnections_ThenDeleted()
        {
            string snapshot = NewName("snap");
            string clone = snapshot + "_clone";
            using (CHpCliqCommander cliq = Connect())
            {
                cliq.CreateSnapshot("Vol2", snapshot, true, "test");
                // Created on one connection and read on a fresh one, which shows the objects live
                // on the array rather than in the commander.
                cliq.CloneSnapshot(snapshot, clone);
            }
            using (CHpCliqCommander cliq = Connect())
            {
                try
                {
                    CHpSnapshotInfo info = cliq.GetSnapshotInfo(snapshot, Cluster);
                    // A snapshot with a clone made from it is a clone point, and that clone is
                    // listed as its restore clone.
                    Assert.True(info.IsClonePoint && info.ApplicationManaged);
                    Assert.Equal(new[] { clone }, info.EnumRestoreClones().Select(v => v.Name).ToArray());
                }
                finally
                {
                    // Also after a failed check: a clone left in the stand-in's state would be a restore clone in every later run.
                    cliq.DeleteVolume(clone);
                    cliq.DeleteSnapshot(snapshot);
                }
                Assert.False(cliq.IsSnapshotExist(snapshot));
                // Deleting again fails with a typed error code, not just a message.
                CHpCliqException ex = Assert.Throws<CHpCliqException>(() => cliq.DeleteSnapshot(snapshot));
                Assert.Equal(EHpCliqErrorCode.CliqObjectNotFound, ex.ErrorCode);
            }
        }
    }
}
