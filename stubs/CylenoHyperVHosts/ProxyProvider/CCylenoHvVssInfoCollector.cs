// Stand-in: asks a host's VSS which provider supports which volume; a Provider node lists its volumes
// in Volumes ("E:\;F:\", or "*" for all).
using System;
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public class CCylenoHvVssInfoCollector
    {
        private readonly XmlElement _host;

        internal CCylenoHvVssInfoCollector(XmlElement host)
        {
            _host = host;
        }

        public CVolumeVssProviderCompatInfo[] EnumSupportedVolumeProviders(string[] mountPoints, Guid[] providerIds)
        {
            List<CVolumeVssProviderCompatInfo> matrix = new List<CVolumeVssProviderCompatInfo>();
            foreach (string mountPoint in mountPoints)
                foreach (Guid id in providerIds)
                {
                    XmlElement provider = (XmlElement)_host.SelectSingleNode(string.Format("Provider[@Id='{0}']", id));
                    if (provider != null && Supports(provider.GetAttribute("Volumes"), mountPoint))
                        matrix.Add(new CVolumeVssProviderCompatInfo(id, mountPoint));
                }
            return matrix.ToArray();
        }

        private static bool Supports(string volumes, string mountPoint)
        {
            return volumes == "*" || Array.Exists(volumes.Split(';'),
                delegate(string v) { return string.Equals(v.Trim(), mountPoint, StringComparison.OrdinalIgnoreCase); });
        }
    }
}
