using System;
using System.Globalization;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// The iSCSI LUN of a volume or snapshot element.
    /// </summary>
    public class CHpLunInfo
    {
        XmlNode _node;

        /// <param name="cluster">the LUN's cluster; may be null</param>
        public CHpLunInfo(XmlNode node, CHpClusterInfo cluster)
        {
            _node = node;
        }

        public string TargetIQN
        {
            get { return CXmlHelper.GetAttrValue(_node, "iscsiIqn"); }
        }

        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime CreationDate
        {
            get { return DateTime.Parse(CXmlHelper.GetAttrValue(_node, "created"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal); }
        }

        /// <summary>
        /// The snapshot's serial number, the same value as its serialNumber attribute.
        /// </summary>
        public static string GetSerialNumber(XmlNode snapshotNode)
        {
            return CXmlHelper.GetAttrValue(snapshotNode, "serialNumber");
        }
    }
}
