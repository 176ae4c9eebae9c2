using System;
namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Corresponds to Microsoft.SystemCenter.VirtualMachineManager.HostVolume.
    /// This class aggregates information about CSVHost cluster shared volumes.
    /// </summary>
    public class CSVHostVolume
    {
        private ulong _Capacity;
        private ulong _FreeSpace;
        private Guid _VolumeID;
        private bool _InUse;
        private bool _IsAvailableForPlacement;
        private bool _IsClustered;
        private bool _IsClusterSharedVolume;
        private bool _IsSANMigrationPossible;
        private string[] _MountPoints;
        private String _Name;
        private String _VolumeLabel;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="VolObj"></param>
        
        internal CSVHostVolume(Object VolObj)
        {
            // Each value is read by name through reflection, so a property missing from the object
            // raises an exception and construction fails.
            _Capacity = (ulong )GetProperty(VolObj, "Capacity");
            _FreeSpace = (ulong)GetProperty(VolObj, "FreeSpace");
            // The source property is HostVolumeID, not VolumeID; renaming either side breaks this
            // lookup.
            _VolumeID = (Guid)GetProperty(VolObj, "HostVolumeID");
            _InUse = (bool)GetProperty(VolObj, "InUse");                       
            _IsAvailableForPlacement=(bool)GetProperty(VolObj, "IsAvailableForPlacement");
            _IsClustered = (bool)GetProperty(VolObj, "IsClustered");
            _IsClusterSharedVolume=(bool)GetProperty(VolObj, "IsClusterSharedVolume");
            _IsSANMigrationPossible = (bool)GetProperty(VolObj, "IsSANMigrationPossible");
            // A null MountPoints value stays null, so callers must not assume an empty array.
            _MountPoints=(String[] )GetProperty(VolObj, "MountPoints");
            _Name=(String)GetProperty(VolObj, "Name");
            _VolumeLabel=(String)GetProperty(VolObj, "VolumeLabel");
        }
        /// <summary>
        /// Reads a public instance property by name through late binding, so no compile-time
        /// dependency on the VMM volume type is needed.
        /// </summary>
        private Object GetProperty(Object VolObj, String PropName)
        {
            // A property of a value type such as ulong comes back boxed, and the unboxing casts
            // above must name that exact type or they throw.
            return VolObj.GetType().InvokeMember(PropName,
                System.Reflection.BindingFlags.GetProperty | 
                System.Reflection.BindingFlags.Instance | 
                System.Reflection.BindingFlags.Public,
                null,
                VolObj, null);
        }

        #region Public properties
        /// <summary>
        /// Volume capacity or total size.
        /// </summary>
        public ulong Capacity
        {
            get { return _Capacity; }
        }
        /// <summary>
        /// The amount of free (unutilized) capacity on the volume.
        /// </summary>
        public ulong FreeSpace
        {
            get { return _FreeSpace; }
        }
        /// <summary>
        /// The ID of the volume.
        /// </summary>
        public Guid VolumeID
        {
            get { return _VolumeID; }
        }
        /// <summary>
        /// Whether the volume is in use.
        /// </summary>
        public bool InUse
        {
            get { return _InUse; }
        }
        /// <summary>
        /// Whether the volume is available to be selected for use when deploying items.
        /// </summary>
        public bool IsAvailableForPlacement
        {
            get { return _IsAvailableForPlacement; }
        }
        /// <summary>
        /// Whether the volume is a cluster disk, owned and managed by the cluster.
        /// </summary>
        public bool IsClustered
        {
            get { return _IsClustered; }
        }
        /// <summary>
        /// Determines whether a volume is a cluster shared volume.
        /// </summary>
        public bool IsClusterSharedVolume
        {
            get { return _IsClusterSharedVolume; }
        }
        /// <summary>
        /// Determines whether a volume can be migrated as a SAN.
        /// </summary>
        public bool IsSANMigrationPossible
        {
            get { return _IsSANMigrationPossible; }
        }
        /// <summary>
        /// A collection of paths on this volume.
        /// </summary>
        public string[] MountPoints
        {
            get { return _MountPoints; }
        }
        /// <summary>
        /// The Windows path of the volume.
        /// </summary>
        public string Name
        {
            get { return _Name; }
        }
        /// <summary>
        /// The volume label of the volume.
        /// </summary>
        public string VolumeLabel
        {
            get { return _VolumeLabel; }
        }
        #endregion
    }
}
