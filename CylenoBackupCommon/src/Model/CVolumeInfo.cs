using System;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A volume of a host, known by its mount point ("E:\", "C:\ClusterStorage\Volume1\").
    /// </summary>
    public class CVolumeInfo
    {
        public CVolumeInfo(string mountPoint)
        {
            MountPoint = mountPoint;
        }

        public string MountPoint { get; private set; }

        public static string[] GetMountPoints(CVolumeInfo[] volumes)
        {
            return Array.ConvertAll(volumes, delegate(CVolumeInfo v) { return v.MountPoint; });
        }
    }
}
