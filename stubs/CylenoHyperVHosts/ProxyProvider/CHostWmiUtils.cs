// Stand-in: WMI on a Hyper-V host; the VSS providers are the inventory host's Provider nodes.
using System;
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public class CHostWmiUtils : IDisposable
    {
        private readonly XmlElement _host;

        public CHostWmiUtils(string host, string[] connPoints, CCredentials creds)
        {
            _host = CInventory.Connect(host);
        }

        public CVssProviderWmiInfo[] EnumVssProviders()
        {
            List<CVssProviderWmiInfo> providers = new List<CVssProviderWmiInfo>();
            foreach (XmlElement node in _host.SelectNodes("Provider"))
                providers.Add(new CVssProviderWmiInfo(new Guid(node.GetAttribute("Id")), node.GetAttribute("Name"),
                    (EVssProviderType)Enum.Parse(typeof(EVssProviderType), node.GetAttribute("Type"))));
            return providers.ToArray();
        }

        public void Dispose()
        {
        }
    }
}
