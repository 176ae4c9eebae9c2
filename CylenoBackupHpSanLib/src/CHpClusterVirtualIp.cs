using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Wraps one vip element of a cluster: an address the cluster's iSCSI targets answer on.
    /// </summary>
    public class CHpClusterVirtualIp
    {
        private readonly XmlNode _node;

        public CHpClusterVirtualIp(XmlNode node)
        {
            _node = node;
        }

        public string IpAddress
        {
            get { return CXmlHelper.GetAttrValue(_node, "ipAddress"); }
        }
    }
}
