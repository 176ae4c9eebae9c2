using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Wraps the group element of a getGroupInfo reply; clusters and storage systems are read from the reply's
    /// document on each call, so they show the nodes that were replaced in it since.
    /// </summary>
    public class CHpGroupInfo
    {
        private readonly XmlNode _groupNode;

        internal CHpGroupInfo(CHpCliqResponseContainer resp)
        {
            resp.CheckExc();
            _groupNode = CXmlHelper.GetFirstChildNodeByName(resp.ResponseNode, "group");
        }

        public CHpClusterInfo[] Clusters
        {
            get
            {
                List<CHpClusterInfo> clusters = new List<CHpClusterInfo>();
                foreach (XmlNode node in CXmlHelper.FindChildNodesByName(_groupNode, "cluster"))
                    clusters.Add(new CHpClusterInfo(node));
                return clusters.ToArray();
            }
        }

        public CHpStorageSystemShortInfo[] StorageSystems
        {
            get
            {
                List<CHpStorageSystemShortInfo> systems = new List<CHpStorageSystemShortInfo>();
                foreach (XmlNode node in CXmlHelper.FindChildNodesByName(_groupNode, "nsm"))
                    systems.Add(new CHpStorageSystemShortInfo(node, this));
                return systems.ToArray();
            }
        }
    }
}
