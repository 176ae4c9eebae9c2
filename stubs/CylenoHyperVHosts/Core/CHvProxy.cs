// Stand-in: an off-host backup proxy of the backup configuration database (a Proxy node of the inventory).
using System.Collections.Generic;
using System.Xml;

namespace Cyleno.Backup.Core
{
    public class CHvProxy
    {
        private CHvProxy(string name, CHost host)
        {
            Name = name;
            Host = host;
        }

        public string Name { get; private set; }

        public CHost Host { get; private set; }

        public static CHvProxy[] GetAllOffhost()
        {
            List<CHvProxy> proxies = new List<CHvProxy>();
            foreach (XmlElement node in CInventory.Load().SelectNodes("Proxy"))
                proxies.Add(new CHvProxy(node.GetAttribute("Name"), CHost.Get(node.GetAttribute("Host"))));
            return proxies.ToArray();
        }
    }
}
