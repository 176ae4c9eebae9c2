/*
 * Connects to a virtualization management server and prints its tree of host groups depth first,
 * with the clusters, hosts and VMs under each group. It then deletes each VM with the given name
 * and prints how many VMs of that name are still found. Any exception ends the run with exit code
 * 1 after printing its message; success returns 0.
 */
using System;
using System.Collections.Generic;
using Cyleno.Backup.HVAPI.SCVMM;

namespace CylenoBackupHVAPIExample
{
    /// <summary>
    /// Connects to an SCVMM server, walks its host groups to hosts and clusters, lists their VMs with disk sizes
    /// and deletes one VM. Arguments: [server name] [VM to delete].
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Bytes in a binary gigabyte; for example 2147483648 bytes / GB prints as 2.0 GB.
        /// </summary>
        private const double GB = 1024.0 * 1024 * 1024;

        private static int Main(string[] args)
        {
            string serverName = args.Length > 0 ? args[0] : "vmm01";
            string vmToDelete = args.Length > 1 ? args[1] : "retired-vm";
            try
            {
                // The using block disposes the connection even when an exception goes on to the
                // catch below.
                using (var server = new CSVServer(serverName, null))
                {
                    Console.WriteLine("Connected to {0}, VMM version {1}", server.ServerName, server.Version);
                    Walk(server, server.GetRootGroup(), 0);

                    foreach (CSVVM vm in server.FindVmsByName(vmToDelete, false))
                    {
                        server.DeleteVm(vm);
                        // Prints the count from a second lookup made after the deletion.
                        Console.WriteLine("Deleted VM {0}; VMs named so now: {1}", vm.Name, server.FindVmsByName(vmToDelete, true).Length);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed: {0}", ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Prints a group's clusters, then its hosts, then recurses into its child groups,
        /// indenting two spaces per level; depth 0 is the root group.
        /// </summary>
        private static void Walk(CSVServer server, CSVHostGroup group, int depth)
        {
            string indent = new string(' ', depth * 2);
            Console.WriteLine("{0}Group {1} ({2})", indent, group.Name, group.Description);
            foreach (Guid id in group.ChildClusterRefs)
            {
                CSVCluster cluster = server.GetCluster(id);
                Console.WriteLine("{0}  Cluster {1}, nodes: {2}", indent, cluster.Name, string.Join(", ", cluster.NodeNames));
                // Clustered VMs are printed under the cluster; standalone hosts list their VMs
                // separately below.
                PrintVms(indent + "    ", cluster.GetAllClusteredVMs());
            }
            foreach (Guid id in group.ChildHostRefs)
            {
                CSVHost host = server.GetHost(id);
                // TotalMemory in bytes divided by GB, rounded to whole gigabytes.
                Console.WriteLine("{0}  Host {1}: {2}, {3} x {4} MHz, {5:F0} GB RAM, volumes: {6}", indent, host.Name, host.OperatingSystem.Name,
                    host.CPUInfo.LogicalCPUCount, host.CPUInfo.CPUSpeed, host.TotalMemory / GB, host.HostVolumes.Length);
                PrintVms(indent + "    ", host.GetVMs());
            }
            foreach (Guid id in group.ChildGroupRefs)
                Walk(server, server.GetHostGroup(id), depth + 1);
        }

        private static void PrintVms(string indent, IEnumerable<CSVVM> vms)
        {
            foreach (CSVVM vm in vms)
            {
                var vhds = new List<string>();
                // Fills vhds with the disks' base file names and returns the used and provisioned
                // byte totals, which are divided by GB below.
                vm.GetDiskInfos(vhds, out ulong used, out ulong provisioned);
                Console.WriteLine("{0}VM {1} [{2}] on {3}: {4} disk(s), {5:F1} GB used of {6:F1} GB, base files: {7}", indent, vm.Name, vm.Status,
                    vm.SafeVmHostName(), vm.Disks.Length, used / GB, provisioned / GB, string.Join(", ", vhds));
            }
        }
    }
}
