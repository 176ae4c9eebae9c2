// Stand-in in part: CreateHvIntegrator connects to the stand-in integration service of a host. It lives with the
// stand-ins because of that; the two path rules are the product's own.
using System;
using Cyleno.Backup.Core;

namespace Cyleno.Backup.ProxyProvider
{
    public static class CHvUtils
    {
        public static CCylenoHvIntegrator CreateHvIntegrator(CHost host)
        {
            CHvDbHost dbHost = new CHvDbHost(host.Info);
            return CCylenoHvIntegrator.Connect(host.Name, host.GetConnPoints(), dbHost.HvIntegrationOptions.MgmtPort, dbHost.GetConnectionCredentials());
        }

        /// <summary>
        /// True for a path on a cluster shared volume ("C:\ClusterStorage\Volume1\...").
        /// </summary>
        public static bool IsCsvPath(string path)
        {
            return path.Length > 3 && path[1] == ':' && path.Substring(2).StartsWith(@"\ClusterStorage\", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The mount point of the volume holding the path, with a trailing backslash: "E:\" for "E:\VMs\vm1",
        /// "C:\ClusterStorage\Volume1\" for a CSV path, "\\server\share\" for a share, "\\?\Volume{id}\" for a volume path.
        /// </summary>
        public static string GetVolMountPointByPath(string path)
        {
            string[] parts = path.Split('\\');
            int count = path.StartsWith(@"\\") ? 4 : IsCsvPath(path) ? 3 : 1;
            return string.Join(@"\", parts, 0, Math.Min(count, parts.Length)) + @"\";
        }
    }
}
