using System;
using System.Collections.Generic;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// One entry of a host's compatibility matrix: this provider can snapshot this volume.
    /// </summary>
    public class CVolumeVssProviderCompatInfo
    {
        public CVolumeVssProviderCompatInfo(Guid providerId, string volumePath)
        {
            ProviderId = providerId;
            VolumePath = volumePath;
        }

        public Guid ProviderId { get; private set; }

        public string VolumePath { get; private set; }

        /// <summary>
        /// The providers that support the volume, in matrix order; the path is compared without case.
        /// </summary>
        public static Guid[] GetProviders4Volume(CVolumeVssProviderCompatInfo[] matrix, string mountPoint)
        {
            List<Guid> result = new List<Guid>();
            foreach (CVolumeVssProviderCompatInfo item in matrix)
                if (string.Equals(item.VolumePath, mountPoint, StringComparison.OrdinalIgnoreCase) && !result.Contains(item.ProviderId))
                    result.Add(item.ProviderId);
            return result.ToArray();
        }
    }
}
