// Stand-in: a connection to the Cyleno Hyper-V integration service of a host (the inventory host; its MgmtPort).
using System;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.ProxyProvider
{
    public class CCylenoHvIntegrator : IDisposable
    {
        private readonly XmlElement _host;

        private CCylenoHvIntegrator(XmlElement host)
        {
            _host = host;
        }

        public static CCylenoHvIntegrator Connect(string host, string[] connPoints, int port, CCredentials creds)
        {
            XmlElement node = CInventory.Connect(host);
            if (port != CInventory.MgmtPort(node))
                throw ExceptionFactory.Create("Failed to connect to the integration service on '{0}:{1}'. The connection was refused.", host, port);
            return new CCylenoHvIntegrator(node);
        }

        public CCylenoHvOffhostVss CreateOffhostVss()
        {
            return new CCylenoHvOffhostVss(_host);
        }

        public CCylenoHvVssInfoCollector CreateVssInfoCollector()
        {
            return new CCylenoHvVssInfoCollector(_host);
        }

        public void Dispose()
        {
        }
    }
}
