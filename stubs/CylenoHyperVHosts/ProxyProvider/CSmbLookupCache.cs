// Stand-in: looks up the SMB 3 share that holds a path, as the host sees it; each share is made once per cache.
using System.Collections.Generic;
using Cyleno.Backup.Core;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public class CSmbLookupCache
    {
        private readonly Dictionary<string, CSmbV3FileShare> _shares = new Dictionary<string, CSmbV3FileShare>();

        public CSmbV3FileShare LookupShare(CHvDbHost host, string path)
        {
            string unc = CHvUtils.GetVolMountPointByPath(path).TrimEnd('\\').ToLowerInvariant();
            CSmbV3FileShare share;
            if (!_shares.TryGetValue(unc, out share))
                _shares[unc] = share = new CSmbV3FileShare(unc);
            return share;
        }
    }
}
