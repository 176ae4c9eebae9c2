// Stand-in: a host record of the backup configuration database, read from the inventory file.
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.Core
{
    public class CHost : IHost
    {
        private readonly XmlElement _node;

        internal CHost(XmlElement node)
        {
            _node = node;
        }

        public static CHost Get(string name)
        {
            return new CHost(CInventory.FindHost(name));
        }

        public string Name { get { return _node.GetAttribute("Name"); } }

        public string Description { get { return _node.GetAttribute("Description"); } }

        public CHostInfo Info { get { return new CHostInfo(Name); } }

        public CCredentials ProxyServicesCreds { get { return CInventory.Creds(_node); } }

        /// <summary>
        /// The addresses the host is reached at (its name when the inventory gives none).
        /// </summary>
        public string[] GetConnPoints()
        {
            string address = _node.GetAttribute("Address");
            return new[] { address.Length > 0 ? address : Name };
        }
    }
}
