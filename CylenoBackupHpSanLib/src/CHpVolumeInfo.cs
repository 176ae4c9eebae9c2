using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Wraps one volume element with its cluster; snapshots and permissions are its child elements.
    /// </summary>
    public class CHpVolumeInfo
    {
        XmlNode _node;
        CHpClusterInfo _cluster;

        internal CHpVolumeInfo(XmlNode node, CHpClusterInfo cluster)
        {
            _node = node;
            _cluster = cluster;
        }

        public string Name
        {
            get { return CXmlHelper.GetAttrValue(_node, "name"); }
        }

        public bool Deleting
        {
            get { return CXmlHelper2.GetAttrAsBoolean(_node, "deleting"); }
        }

        public CHpLunInfo Lun
        {
            get { return new CHpLunInfo(_node, _cluster); }
        }

        /// <summary>
        /// True for a SmartClone, the volume that cloning a snapshot makes (as for a restore).
        /// </summary>
        public bool IsRestoreSmartCopy
        {
            get { return CXmlHelper2.GetAttrAsBoolean(_node, "smartClone"); }
        }

        public CHpSnapshotInfo[] Snapshots
        {
            get
            {
                List<CHpSnapshotInfo> snapshots = new List<CHpSnapshotInfo>();
                foreach (XmlNode node in GetSnapshotNodes(_node))
                    snapshots.Add(new CHpSnapshotInfo(node, _cluster));
                return snapshots.ToArray();
            }
        }

        /// <summary>
        /// The servers (authentication groups) the volume is assigned to.
        /// </summary>
        public CHpPermissionInfo[] Permissions
        {
            get
            {
                List<CHpPermissionInfo> permissions = new List<CHpPermissionInfo>();
                foreach (XmlNode node in CXmlHelper.FindChildNodesByName(_node, "permission"))
                    permissions.Add(new CHpPermissionInfo(node));
                return permissions.ToArray();
            }
        }

        public CHpSnapshotInfo FindSnapshotByName(string name)
        {
            return CHpSnapshotInfo.FindByName(name, Snapshots);
        }

        public CHpSnapshotInfo FindSnapshotByIqn(string iqn)
        {
            return CHpSnapshotInfo.FindByIqn(iqn, Snapshots);
        }

        /// <summary>
        /// Swaps the node inside the cluster's document, then makes the cluster's signatures count again.
        /// </summary>
        internal void ReplaceNode(XmlNode newNode)
        {
            _node = CXmlHelper.ReplaceNode(_node, newNode);
            _cluster.VolSnapSignatures.Reset();
        }

        /// <summary>
        /// Case-sensitive name match, first hit wins; null if none.
        /// </summary>
        public static CHpVolumeInfo FindByName(string name, CHpVolumeInfo[] volumes)
        {
            foreach (CHpVolumeInfo volume in volumes)
            {
                if (string.Compare(volume.Name, name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return volume;
            }
            return null;
        }

        internal static XmlNode[] GetSnapshotNodes(XmlNode volumeNode)
        {
            return CXmlHelper.FindChildNodesByName(volumeNode, "snapshot");
        }
    }
}
