/*
 * Reads a server's auth group, IQN and controlling-server settings from the attributes of its XML
 * node, each time the property is accessed.
 */
using System;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    public class CHpServerInfo
    {
        public CHpServerInfo(XmlNode node)
        {
            _node = node;
        }

        public string AuthGroup
        {
            get
            {
                return CXmlHelper.GetAttrValue(_node, "authGroup");
            }
        }

        public string Iqn
        {
            get 
            {
                return CXmlHelper.GetAttrValue(_node, "iqn");
            }
        }

        public string ControllingServer
        {
            get 
            {
                return CXmlHelper.GetAttrValue(_node, "controllingServer");
            }
        }

        public bool ControllingServerEnabled
        {
            get 
            {
                return CXmlHelper2.GetAttrAsBoolean(_node, "controllingServerEnabled");
            }
        }

        public string ControllingServerWithoutPort
        {
            get 
            {
                string controllingServer = ControllingServer;

                int portDelim = controllingServer.IndexOf(':');

                if (-1 == portDelim)
                    return controllingServer;

                return controllingServer.Substring(0, portDelim);
            }
        }

        private XmlNode _node;
    }
}
