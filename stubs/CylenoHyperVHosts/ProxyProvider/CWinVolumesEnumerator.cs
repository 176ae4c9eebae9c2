// Stand-in: volume enumeration on a Windows host; the volumes are the inventory host's Volume nodes.
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Core;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public class CWinVolumesEnumerator
    {
        public CVolumeInfo[] EnumVolumes(CHost host)
        {
            List<CVolumeInfo> volumes = new List<CVolumeInfo>();
            foreach (XmlElement node in CInventory.Connect(host.Name).SelectNodes("Volume"))
                volumes.Add(new CVolumeInfo(node.GetAttribute("MountPoint")));
            return volumes.ToArray();
        }
    }
}
