using System;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Represents virtual disk.
    /// </summary>
    public class CSVVirtualDisk
    {
        /// <summary>
        /// Identifies disk.
        /// </summary>
        private Guid _ID;

        /// <summary>
        /// Name of disk.
        /// </summary>
        private string _Name;

        /// <summary>
        /// Disk description.
        /// </summary>
        private string _Description;

        /// <summary>
        /// Disk location.
        /// </summary>
        private string _Location;

        /// <summary>
        /// Current size, bytes.
        /// </summary>
        private long _Size;

        /// <summary>
        /// Maximum size (bytes).
        /// </summary>
        private ulong _MaxSize;

        /// <summary>
        /// Virtual disk type.
        /// </summary>
        private EVirtualDiskType _DiskType;

        /// <summary>
        /// Parent disk.
        /// </summary>
        private CSVVirtualDisk _ParentDisk;

        /// <summary>
        /// Constructs vm hard disk using psobject instance.
        /// </summary>
        /// <param name="VirtualDiskObj">psobject instance.</param>
        internal CSVVirtualDisk( object VirtualDiskObj )
        {
            // Same reflection reads as the VM disk: a missing property or a value of another type
            // throws instead of defaulting.
            _ID = (Guid)GetProperty( VirtualDiskObj, "ID" );
            _Name = (string)GetProperty( VirtualDiskObj, "Name" );
            _Description = (string)GetProperty( VirtualDiskObj, "Description" );
            _Location = (string)GetProperty( VirtualDiskObj, "Location" );
            // Size is read as signed long and MaximumSize as unsigned ulong, so each cast must
            // match the exact boxed type or it throws InvalidCastException.
            _Size = (long)GetProperty( VirtualDiskObj, "Size" );
            _MaxSize = (ulong)GetProperty( VirtualDiskObj, "MaximumSize" );
            // Unrecognised VHDType text becomes EUnknown; a null value throws
            // NullReferenceException.
            _DiskType = ConvertDiskType( GetProperty(VirtualDiskObj, "VHDType").ToString() );
            // A differencing disk builds its whole parent chain here by recursion, one wrapper per
            // level, until ParentDisk is null.
            object ParentDiskObj = GetProperty( VirtualDiskObj, "ParentDisk" );
            if( ParentDiskObj != null )
                _ParentDisk = new CSVVirtualDisk( ParentDiskObj );
        }

        private object GetProperty(object DiskObj, string PropName)
        {
            return DiskObj.GetType().InvokeMember(PropName,
                System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public |
                            System.Reflection.BindingFlags.GetProperty,
                                null, DiskObj, null );
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the server's type names.
        /// </summary>
        private EVirtualDiskType ConvertDiskType( string DiskTypeStr )
        {
            switch( DiskTypeStr )
            {
                case "Differencing":
                    return EVirtualDiskType.EDifferencing;
                case "DynamicallyExpanding":
                    return EVirtualDiskType.EDynamic;
                case "FixedSize":
                    return EVirtualDiskType.EFixed;
                case "LinkedPhysical":
                    return EVirtualDiskType.ELinkedPhysical;
                default:
                    return EVirtualDiskType.EUnknown;
            }
        }

        /// <summary>
        /// Disk identifier.
        /// </summary>
        public Guid ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Disk name.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        /// <summary>
        /// Disk description.
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
        }

        /// <summary>
        /// Disk location.
        /// </summary>
        public string Location
        {
            get
            {
                return _Location;
            }
        }

        /// <summary>
        /// Current size, bytes.
        /// </summary>
        public long Size
        {
            get
            {
                return _Size;
            }
        }

        /// <summary>
        /// Maximum size (bytes).
        /// </summary>
        public ulong MaxSize
        {
            get
            {
                return _MaxSize;
            }
        }

        /// <summary>
        /// Virtual disk type.
        /// </summary>
        public EVirtualDiskType DiskType
        {
            get
            {
                return _DiskType;
            }
        }

        /// <summary>
        /// Parent disk.
        /// </summary>
        public CSVVirtualDisk ParentDisk
        {
            get
            {
                return _ParentDisk;
            }
        }
    }
}
