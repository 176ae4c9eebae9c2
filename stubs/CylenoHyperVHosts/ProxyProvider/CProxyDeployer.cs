// Stand-in: a connection to the proxy deployer of a host, through which files are put on it.
using System;
using Cyleno.Backup.Core;

namespace Cyleno.Backup.ProxyProvider
{
    public class CProxyDeployer : IDisposable
    {
        private CProxyDeployer(string hostName)
        {
            DeployerService = new CDeployerService(hostName);
        }

        public static CProxyDeployer Connect(CHost host)
        {
            CInventory.Connect(host.Name);
            return new CProxyDeployer(host.Name);
        }

        public CDeployerService DeployerService { get; private set; }

        public void Dispose()
        {
        }
    }
}
