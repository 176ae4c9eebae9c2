// Stand-in: the Hyper-V options of a host in the backup configuration database (inventory attributes MgmtPort, User).
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.Core
{
    public class CHvDbHost
    {
        private readonly XmlElement _node;

        public CHvDbHost(CHostInfo info)
        {
            _node = CInventory.FindHost(info.Name);
        }

        internal string Name { get { return _node.GetAttribute("Name"); } }

        public CHvIntegrationOptions HvIntegrationOptions
        {
            get { return new CHvIntegrationOptions(CInventory.MgmtPort(_node)); }
        }

        public CCredentials GetConnectionCredentials()
        {
            return CInventory.Creds(_node);
        }
    }
}
