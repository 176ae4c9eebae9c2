using System;
using System.Collections.Generic;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A VSS provider installed on a host, as WMI reports it.
    /// </summary>
    public class CVssProviderWmiInfo
    {
        public CVssProviderWmiInfo(Guid id, string name, EVssProviderType type)
        {
            Id = id;
            Name = name;
            Type = type;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public EVssProviderType Type { get; private set; }

        public bool IsHardware()
        {
            return Type == EVssProviderType.Hardware;
        }

        public bool IsFileshare()
        {
            return Type == EVssProviderType.Fileshare;
        }

        /// <summary>
        /// The providers whose ids are given, in the order of <paramref name="ids"/>; unknown ids are left out.
        /// </summary>
        public static CVssProviderWmiInfo[] SelectByIDs(Guid[] ids, CVssProviderWmiInfo[] providers)
        {
            List<CVssProviderWmiInfo> result = new List<CVssProviderWmiInfo>();
            foreach (Guid id in ids)
            {
                CVssProviderWmiInfo provider = Array.Find(providers, delegate(CVssProviderWmiInfo p) { return p.Id == id; });
                if (provider != null)
                    result.Add(provider);
            }
            return result.ToArray();
        }

        public static Guid[] GetIDs(CVssProviderWmiInfo[] providers)
        {
            return Array.ConvertAll(providers, delegate(CVssProviderWmiInfo p) { return p.Id; });
        }
    }
}
