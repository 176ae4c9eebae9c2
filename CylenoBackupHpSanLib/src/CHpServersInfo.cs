using System;
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Wraps a getServerInfo reply: one server element per iSCSI server.
    /// </summary>
    public class CHpServersInfo
    {
        private readonly CHpCliqResponseContainer _resp;

        internal CHpServersInfo(CHpCliqResponseContainer resp)
        {
            resp.CheckExc();
            _resp = resp;
        }

        public CHpServerInfo[] Servers
        {
            get
            {
                List<CHpServerInfo> servers = new List<CHpServerInfo>();
                foreach (XmlNode node in CXmlHelper.FindChildNodesByName(_resp.ResponseNode, "server"))
                    servers.Add(new CHpServerInfo(node));
                return servers.ToArray();
            }
        }

        /// <summary>
        /// IQNs match ignoring case, as iSCSI names do; null if none.
        /// </summary>
        public CHpServerInfo FindServerByIqn(string iqn)
        {
            foreach (CHpServerInfo server in Servers)
            {
                if (0 == String.Compare(server.Iqn, iqn, StringComparison.OrdinalIgnoreCase))
                    return server;
            }
            return null;
        }
    }
}
