// Stand-in: the Hyper-V part of the backup infrastructure tree, from the inventory's hosts (all but Role="Proxy").
using System.Collections.Generic;
using System.Xml;

namespace Cyleno.Backup.Core.Infrastructure
{
    public class CHvHierarchyHelper
    {
        /// <summary>
        /// Every Hyper-V host of the tree.
        /// </summary>
        public IHvItem[] DrillDownToHost()
        {
            List<IHvItem> hosts = new List<IHvItem>();
            foreach (XmlElement node in CInventory.Load().SelectNodes("Host[not(@Role='Proxy')]"))
            {
                string id = node.GetAttribute("Id");
                hosts.Add(new CHvHostItem(id.Length > 0 ? id : node.GetAttribute("Name"), new CHost(node)));
            }
            return hosts.ToArray();
        }
    }
}
