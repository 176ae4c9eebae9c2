/*
 * Connects to a SAN group through its command interface and prints each cluster's space, nodes,
 * volumes and snapshots. It then snapshots the first volume of the first cluster, clones the
 * snapshot, assigns the clone to a server and removes that assignment again. The clone and the
 * snapshot are deleted last, and their existence is checked. Each step needs the object made by
 * the one before it, so the order matters.
 */
using System;
using Cyleno.Backup.HpSanLib;

namespace CylenoBackupHpSanLibExample
{
    /// <summary>
    /// Drives an HP SAN through CLIQ: reads the group, snapshots a volume, clones the snapshot, presents the clone
    /// to a server and takes it away, then deletes the clone and the snapshot.
    /// Usage: CylenoBackupHpSanLibExample.exe [address [login [password]]] (the stand-in: 127.0.0.1 cliq cliq).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            string login = args.Length > 1 ? args[1] : "cliq";
            string password = args.Length > 2 ? args[2] : "cliq";

            // Disposing the commander at the end of the block closes the connection, also when a
            // command throws.
            using (CHpCliqCommander cliq = CHpCliqCommander.Connect(address, login, password))
            {
                CHpGroupInfo group = cliq.GetGroupInfoRecursive();
                foreach (CHpClusterInfo cluster in group.Clusters)
                {
                    Console.WriteLine("Cluster {0}: {1} of {2} bytes unprovisioned, nodes {3}",
                        cluster.Name, cluster.UnprovisionedSpace, cluster.SpaceTotal, string.Join(", ", cluster.SystemNames));
                    foreach (CHpVolumeInfo volume in cluster.Volumes)
                        Console.WriteLine("  Volume {0} ({1}), snapshots: {2}", volume.Name, volume.Lun.TargetIQN,
                            string.Join(", ", CHpSnapshotInfo.GetNames(volume.Snapshots)));
                }

                // Throws when the group has no cluster or the first cluster has no volume.
                CHpClusterInfo first = group.Clusters[0];
                string volumeName = first.Volumes[0].Name;
                // The UTC timestamp to the second makes the names differ between runs, for example
                // "vol1_EX_" followed by 14 digits, and "_clone" appended for the clone.
                string snapshotName = volumeName + "_EX_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss");
                string cloneName = snapshotName + "_clone";
                const string serverName = "proxy1";

                cliq.CreateSnapshot(volumeName, snapshotName, false, "example");
                cliq.CloneSnapshot(snapshotName, cloneName);
                // Read after the clone was made, so the restore clones listed can include it.
                CHpSnapshotInfo snapshot = cliq.GetSnapshotInfo(snapshotName, first.Name);
                Console.WriteLine("Snapshot {0} created {1:u}, clone point: {2}", snapshot.Name, snapshot.Lun.CreationDate, snapshot.IsClonePoint);
                Console.WriteLine("Restore clones: {0}", string.Join(", ", Array.ConvertAll(snapshot.EnumRestoreClones(), v => v.Name)));

                cliq.CheckOrCreateServer(serverName, false, "iqn.1991-05.com.microsoft:" + serverName);
                cliq.AssignVolumeToServer(cloneName, serverName);
                CHpVolumeInfo clone = cliq.GetVolumeInfo(cloneName, first.Name);
                // Lists each permission's authentication group and access level.
                Console.WriteLine("Clone {0} assigned to: {1}", clone.Name, string.Join(", ", Array.ConvertAll(clone.Permissions, p => p.AuthGroup + " (" + p.Access + ")")));
                cliq.UnassignVolumeToServer(cloneName, serverName);
                // Reads the volume again; the clone object above still holds the reply read before
                // the unassign.
                Console.WriteLine("Clone {0} assigned to {1} server(s) after unassign", cloneName, cliq.GetVolumeInfo(cloneName, first.Name).Permissions.Length);

                // Deletes in reverse order of creation: the clone first, because it was made from
                // the snapshot.
                cliq.DeleteVolume(cloneName);
                cliq.DeleteSnapshot(snapshotName);
                // Both checks should print False once the deletes above have succeeded.
                Console.WriteLine("Clone exists: {0}, snapshot exists: {1}", cliq.IsVolumeExist(cloneName), cliq.IsSnapshotExist(snapshotName));
            }
        }
    }
}
