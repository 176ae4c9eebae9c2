// Stand-in for the management client's connection to a backup server: it names the server (host, port),
// the account and the API version; CCylenoBackupServiceProxy reaches the in-process server through it.
using System;
using System.Net;

namespace Cyleno.Backup.Interaction.Management.Client
{
    public class CConnection
    {
        public CConnection(string conName, string hostName, int hostPort, NetworkCredential creds)
        {
            HostName = hostName;
            HostPort = hostPort;
            Credentials = creds;
        }

        public string HostName { get; private set; }

        public int HostPort { get; private set; }

        public NetworkCredential Credentials { get; private set; }

        public Version RemoteApiVersion { get; private set; }

        public void SetRemoteApiVersion(Version version)
        {
            RemoteApiVersion = version;
        }
    }
}
