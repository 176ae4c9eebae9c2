/*
 * Counts how many snapshots in a cluster share each serial number, and answers whether a given
 * serial is shared. The counts are built from the cluster XML on first use and kept until one of
 * the Reset overloads clears them. A Reset with a new root also switches the cluster that is
 * counted next time.
 */
using System.Collections.Generic;
using System.Xml;

namespace Cyleno.Backup.HpSanLib
{
    public class CHpSnapshotSignaturesInfo
    {
        public CHpSnapshotSignaturesInfo(XmlNode clusterRoot)
        {
            _clusterRoot = clusterRoot;
        }

        public void Reset(XmlNode newRoot)
        {
            _clusterRoot = newRoot;
            _signatures = null;
        }

        public void Reset()
        {
            _signatures = null;
        }

        /// <summary>
        /// True only when two or more snapshots share the serial. For example, with serials A, A,
        /// B, the serial A gives true, B gives false, and an unknown serial gives false.
        /// </summary>
        public bool IsClonePoint(string signature)
        {
            int snapshotCount = 0;

            if (!Signatures.TryGetValue(signature, out snapshotCount))
                return false;

            if (snapshotCount > 1)
                return true;

            return false;
        }

        private Dictionary<string, int> Signatures
        {
            get
            {
                if (null != _signatures)
                    return _signatures;

                _signatures = InitSignatures(_clusterRoot);

                return _signatures;
            }
        }

        /// <summary>
        /// Walks every snapshot of every volume in the cluster node and adds one to the count for
        /// that snapshot's serial number.
        /// </summary>
        private static Dictionary<string, int> InitSignatures(XmlNode clusterRoot)
        {
            Dictionary<string, int> sigs = new Dictionary<string, int>();

            foreach (XmlNode volNode in CHpClusterInfo.GetVolumeNodes(clusterRoot))
            {
                foreach (XmlNode snapNode in CHpVolumeInfo.GetSnapshotNodes(volNode))
                {
                    string sig = CHpLunInfo.GetSerialNumber(snapNode);
                    int snapCount = 0;

                    if (sigs.TryGetValue(sig, out snapCount))
                        ++snapCount;
                    else
                        snapCount = 1;

                    sigs[sig] = snapCount;
                }
            }

            return sigs;
        }

        XmlNode _clusterRoot;
        Dictionary<string, int> _signatures = null;
    }
}
