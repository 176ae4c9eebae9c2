// Stand-in for the management client's service proxy: each call reaches the in-process server
// (CStubServer) at the connection's host and port, which refuses wrong credentials and an API
// version newer than its own.
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.ServerStub;

namespace Cyleno.Backup.Interaction.Management.Client
{
    public class CCylenoBackupServiceProxy : ICylenoBackupService
    {
        private readonly CConnection _conn;

        public CCylenoBackupServiceProxy(CConnection conn)
        {
            _conn = conn;
        }

        public Version GetSrvVersion()
        {
            return Server().Version;
        }

        public ISession OpenSession()
        {
            return Server().OpenSession();
        }

        private CStubServer Server()
        {
            CStubServer server = CStubServer.Connect(_conn.HostName, _conn.HostPort);
            server.Authenticate(_conn.Credentials);
            if (_conn.RemoteApiVersion != null && _conn.RemoteApiVersion > server.Version)
                throw ExceptionFactory.Create("The server [{0}] speaks API {1}; {2} was asked for.", _conn.HostName, server.Version, _conn.RemoteApiVersion);
            return server;
        }
    }
}
