using System;
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Exposes the storage node ("nsm") from a getNsmInfo reply. The constructor calls CheckExc, so
    /// an error reply throws before an object is created. The node and NIC properties look the XML
    /// up again on each access.
    /// </summary>
    public class CHpStorageSystemInfo
    {
        internal CHpStorageSystemInfo(CHpCliqResponseContainer resp)
        {
            resp.CheckExc();
            _respContainer = resp;
        }

        public string Name
        {
            get
            {
                return CXmlHelper.GetAttrValue(NsmNode, "name");
            }
        }

        public string Eth0IP
        {
            get
            {
                // Builds a new NIC array on each access. The first NIC gives Eth0IP and the second
                // gives Eth1IP. When that NIC is absent, the result is an empty string.
                CHpStorageSystemNicInfo[] nics = Nics;
                return nics.Length > 0 ? nics[0].Ipv4Address : String.Empty;
            }
        }

        public string Eth1IP
        {
            get
            {
                CHpStorageSystemNicInfo[] nics = Nics;
                return nics.Length > 1 ? nics[1].Ipv4Address : String.Empty;
            }
        }

        public CHpStorageSystemNicInfo[] Nics
        {
            get 
            {
                List<CHpStorageSystemNicInfo> nicsList = new List<CHpStorageSystemNicInfo>();

                foreach (XmlNode nicNode in NicNodes)
                    nicsList.Add(new CHpStorageSystemNicInfo(nicNode));

                return nicsList.ToArray();
            }
        }

        private XmlNode NsmNode
        {
            get
            {
                return CXmlHelper.GetFirstChildNodeByName(_respContainer.ResponseNode, "nsm");
            }
        }

        private XmlNode[] NicNodes
        {
            get 
            {
                return CXmlHelper.FindChildNodesByName(NsmNode, "nic");
            }
        }

        private readonly CHpCliqResponseContainer _respContainer;
    }
}
