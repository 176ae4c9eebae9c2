/*
 * Describes one snapshot to attempt: a volume's mount point and the id of the vss provider to take
 * it with, both set at construction.
 */
using System;

namespace OffhostValidationTools
{
   internal class CVolumeSnapshotRequest
   {
      private string _volumeMountPoint;
      private Guid _providerId;

      public CVolumeSnapshotRequest(string volumeMountPoint, Guid providerId)
      {
         _volumeMountPoint = volumeMountPoint;
         _providerId = providerId;
      }

      public string VolumeMountPoint
      {
         get { return _volumeMountPoint; }
      }

      public Guid ProviderId
      {
         get { return _providerId; }
      }
   }
}
