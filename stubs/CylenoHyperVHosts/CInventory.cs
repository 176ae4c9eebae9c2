// Stand-in: the backup configuration database and the Hyper-V hosts it names, read from one inventory file
// (inventory.xml beside this assembly, or the file that the CYLENO_HV_INVENTORY variable names).
using System;
using System.IO;
using System.Xml;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core;

namespace Cyleno.Backup
{
    internal static class CInventory
    {
        internal const string PathVariable = "CYLENO_HV_INVENTORY";

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PathVariable);
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Path.GetDirectoryName(typeof(CInventory).Assembly.Location), "inventory.xml")
                    : path;
            }
        }

        internal static XmlElement Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(FilePath);
            return doc.DocumentElement;
        }

        internal static XmlElement FindHost(string name)
        {
            foreach (XmlElement host in Load().SelectNodes("Host"))
                if (string.Equals(host.GetAttribute("Name"), name, StringComparison.OrdinalIgnoreCase))
                    return host;
            throw ExceptionFactory.Create("Host '{0}' was not found in the configuration database.", name);
        }

        /// <summary>
        /// The host, after checking that it answers; a host marked Unreachable fails with its reason.
        /// </summary>
        internal static XmlElement Connect(string name)
        {
            XmlElement host = FindHost(name);
            string reason = host.GetAttribute("Unreachable");
            if (reason.Length > 0)
                throw ExceptionFactory.Create("Failed to connect to host '{0}'. {1}", name, reason);
            return host;
        }

        /// <summary>
        /// The folder that stands for the host's disk.
        /// </summary>
        internal static string HostDir(string name)
        {
            return Path.Combine(Path.Combine(Path.GetTempPath(), "CylenoHvHosts"), name);
        }

        /// <summary>
        /// The port of the host's integration service.
        /// </summary>
        internal static int MgmtPort(XmlElement host)
        {
            string port = host.GetAttribute("MgmtPort");
            return port.Length > 0 ? int.Parse(port) : CHvIntegrationOptions.DefaultMgmtPort;
        }

        internal static CCredentials Creds(XmlElement host)
        {
            return CCredentials.Deserialize(string.Format("<Credentials UserName=\"{0}\" EncryptedPassword=\"\" CurrentUser=\"true\" IsLocalProtect=\"false\"/>",
                System.Security.SecurityElement.Escape(host.GetAttribute("User"))));
        }
    }
}
