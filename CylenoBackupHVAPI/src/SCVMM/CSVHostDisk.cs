using System;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Represents host disk.
    /// </summary>
    public class CSVHostDisk
    {
        /// <summary>
        /// Disk capacity (bytes).
        /// </summary>
        private ulong _Capacity;

        /// <summary>
        /// The instance of ClusterDisk.
        /// </summary>
        private CSVHostClusterDisk _ClusterDisk;
        
        /// <summary>
        /// Identifies disk.
        /// </summary>
        private string _DeviceID;
        
        /// <summary>
        /// VMM identifier.
        /// </summary>
        private Guid _DiskID;
        
        /// <summary>
        /// Index of disk in host's VirtualHardDisks collection.
        /// </summary>
        private uint _Index;

        /// <summary>
        /// Could disk be used as cluster-disk.
        /// </summary>
        private bool _IsClustered;
        
        /// <summary>
        /// Could disk be used as pass-through-disk.
        /// </summary>
        private bool _IsPassThroughCapable;

        /// <summary>
        /// Is disk shared in SoN.
        /// </summary>
        private bool _IsSanAttached;
        
        /// <summary>
        /// Disk location.
        /// </summary>
        private string _Location;
        
        /// <summary>
        /// Disk name.
        /// </summary>
        private string _Name;
        
        /// <summary>
        /// Disk signature.
        /// </summary>
        private uint _Signature;
        
        /// <summary>
        /// Unique disk identifier.
        /// </summary>
        private string _UniqueID;

        /// <summary>
        /// Constructs vmm host disk using psobject instance.
        /// </summary>
        /// <param name="DiskObj">psobject instance.</param>
        internal CSVHostDisk( object DiskObj )
        {
            // Each cast must match the exact boxed type: ulong, uint, bool, Guid. Boxed values are
            // not converted, so for example an int Index throws InvalidCastException.
            _Capacity = (ulong)GetProperty(DiskObj, "Capacity");
            _DeviceID = (string)GetProperty(DiskObj, "DeviceID");
            _DiskID = (Guid)GetProperty(DiskObj, "DiskID");
            _Index = (uint)GetProperty(DiskObj, "Index");
            _IsClustered = (bool)GetProperty(DiskObj, "IsClustered");
            _IsPassThroughCapable = (bool)GetProperty(DiskObj, "IsPassThroughCapable");
            _IsSanAttached = (bool)GetProperty(DiskObj, "IsSanAttached");
            _Location = (string)GetProperty(DiskObj, "Location");
            _Name = (string)GetProperty(DiskObj, "Name");
            _Signature = (uint)GetProperty(DiskObj, "Signature");
            _UniqueID = (string)GetProperty(DiskObj, "UniqueID");

            // ClusterDisk is read only for clustered disks and stays null for all others; a
            // clustered disk whose ClusterDisk is null still goes to the wrapper's constructor.
            if (_IsClustered)
            {
                _ClusterDisk = new CSVHostClusterDisk(GetProperty(DiskObj, "ClusterDisk"));   
            }
        }

        /// <summary>
        /// Resolves a public instance property by name at run time, as in the other disk wrappers;
        /// a missing name throws MissingMethodException.
        /// </summary>
        private object GetProperty(object DiskObj, string PropName)
        {
            return DiskObj.GetType().InvokeMember(PropName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.GetProperty,
                null, DiskObj, null);
        }

        /// <summary>
        /// Disk capacity (bytes).
        /// </summary>
        public ulong Capacity
        {
            get
            {
                return _Capacity;
            }
        }

        /// <summary>
        /// The instance of ClusterDisk.
        /// </summary>
        public CSVHostClusterDisk ClusterDisk
        {
            get 
            {
                return _ClusterDisk;
            }
        }

        /// <summary>
        /// Identifies disk.
        /// </summary>
        public string DeviceID
        {
            get
            {
                return _DeviceID;
            }
        }

        /// <summary>
        /// VMM identifier.
        /// </summary>
        public Guid DiskID
        {
            get
            {
                return _DiskID;
            }
        }

        public uint Index
        {
            get
            {
                return _Index;
            }
        }

        public bool IsClustered
        {
            get
            {
                return _IsClustered;
            }
        }

        public bool IsPassThroughCapable 
        {
            get
            {
                return _IsPassThroughCapable;
            }
        }

        public bool IsSanAttached
        {
            get
            {
                return _IsSanAttached;
            }
        }

        public string Location
        {
            get
            {
                return _Location;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        public uint Signature
        {
            get
            {
                return _Signature;
            }
        }

        public string UniqueID
        {
            get
            {
                return _UniqueID;
            }
        }
    }
}
