using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Wraps one nic element of a storage system.
    /// </summary>
    public class CHpStorageSystemNicInfo
    {
        private readonly XmlNode _node;

        public CHpStorageSystemNicInfo(XmlNode node)
        {
            _node = node;
        }

        public string Ipv4Address
        {
            get { return CXmlHelper.GetAttrValue(_node, "ipAddress"); }
        }
    }
}
