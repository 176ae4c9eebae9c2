// Stand-in: disk enumeration on a Windows host; the disks are the inventory host's Disk nodes.
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Core;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public class CWinDiskEnumerator
    {
        public CDiskDescriptor[] EnumDisks(CHost host)
        {
            List<CDiskDescriptor> disks = new List<CDiskDescriptor>();
            foreach (XmlElement node in CInventory.Connect(host.Name).SelectNodes("Disk"))
                disks.Add(new CDiskDescriptor(node.GetAttribute("DeviceId"), node.GetAttribute("Name"), node.GetAttribute("Inquiry")));
            return disks.ToArray();
        }
    }
}
