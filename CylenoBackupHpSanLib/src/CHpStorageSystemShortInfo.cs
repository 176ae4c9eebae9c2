/*
 * Wraps a storage system entry from the group XML and links it back to its group, so it can find
 * the cluster that lists it. FindByName searches a given array for an exact name match. Both
 * lookups return null when nothing matches.
 */
using System;
using System.Xml;
using Cyleno.Backup.Common;
using System.Globalization;

namespace Cyleno.Backup.HpSanLib
{
    public class CHpStorageSystemShortInfo
    {
        public CHpStorageSystemShortInfo(XmlNode node, CHpGroupInfo groupInfo)
        {
            _node = node;
            _groupInfo = groupInfo;
        }

        public string IpAddress
        {
            get
            {
                return CXmlHelper.GetAttrValue(_node, "ipAddress");
            }
        }

        public string Name
        {
            get
            {
                return CXmlHelper.GetAttrValue(_node, "name");
            }
        }

        public bool NodeRunning
        {
            get
            {
                return CXmlHelper2.GetAttrAsBoolean(_node, "nodeRunning");
            }
        }

        /// <summary>
        /// Returns the first cluster whose system names include this system's name, compared
        /// without regard to case.
        /// </summary>
        public CHpClusterInfo FindCluster()
        {
            foreach (CHpClusterInfo cluster in _groupInfo.Clusters)
            {
                foreach (string sysName in cluster.SystemNames)
                {
                    if (0 == String.Compare(sysName, Name, true))
                        return cluster;
                }
            }

            return null;
        }

        public static CHpStorageSystemShortInfo FindByName(string name, CHpStorageSystemShortInfo[] stgSystems)
        {
            foreach (CHpStorageSystemShortInfo stgSys in stgSystems)
            {
                // Unlike FindCluster, this comparison is case-sensitive, under the invariant
                // culture.
                if (0 == String.Compare(stgSys.Name, name, false, CultureInfo.InvariantCulture))
                    return stgSys;
            }

            return null;
        }

        private XmlNode _node;
        private CHpGroupInfo _groupInfo;
    }
}
