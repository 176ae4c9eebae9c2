using System;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Represents disk attached to vm.
    /// </summary>
    public class CSVVMDisk
    {   
        /// <summary>
        /// Bus type of disk.
        /// </summary>
        public enum EBusType
        {
            EIDE = 0,
            ESCSI = 1,
            EUnknown = 2
        }
        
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
        /// Bus number.
        /// </summary>
        private byte _Bus;

        /// <summary>
        /// Bus type.
        /// </summary>
        private EBusType _BusType;

        /// <summary>
        /// Pass-through disk.
        /// </summary>
        private CSVHostDisk _PassThroughDisk;

        /// <summary>
        /// Virtual disk.
        /// </summary>
        private CSVVirtualDisk _VirtualDisk;

        /// <summary>
        /// Constructs vmm vm disk using psobject instance.
        /// </summary>
        /// <param name="DiskObj">psobject instance.</param>
        internal CSVVMDisk(object DiskObj)
        {
            // Every property is read by late-bound reflection on the object's own type, so a
            // missing property throws MissingMethodException and a null or differently typed value
            // makes the casts to Guid or byte throw InvalidCastException.
            _ID = (Guid)GetProperty(DiskObj, "ID");
            _Name = (string)GetProperty(DiskObj, "Name");
            _Description = (string)GetProperty(DiskObj, "Description");
            _Bus = (byte)GetProperty(DiskObj, "Bus");
            // BusType is compared by its ToString text, so any text other than "IDE" or "SCSI"
            // maps to EUnknown instead of failing; a null BusType throws NullReferenceException
            // here.
            _BusType = ConvertBusType(GetProperty(DiskObj, "BusType").ToString());
            // A disk can be pass-through, virtual, or neither; each of the two wrappers is left
            // null when its property is null.
            object PTDiskObj = GetProperty(DiskObj, "PassThroughDisk");
            if( PTDiskObj != null )
            _PassThroughDisk = new CSVHostDisk( PTDiskObj );
            object VirtDiskObj = GetProperty(DiskObj, "VirtualHardDisk");
            if( VirtDiskObj != null )
                _VirtualDisk = new CSVVirtualDisk(VirtDiskObj);
        }

        /// <summary>
        /// Resolves a public instance property by name at run time, so this code does not need
        /// a compile-time reference to the object's type.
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
        /// Matching is exact and case-sensitive; "ide" would become EUnknown.
        /// </summary>
        private EBusType ConvertBusType(string BusTypeStr)
        {
            switch (BusTypeStr)
            {
                case "IDE":
                    return EBusType.EIDE;
                case "SCSI":
                    return EBusType.ESCSI;
                default:
                    return EBusType.EUnknown;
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
        /// Bus number.
        /// </summary>
        public byte Bus
        {
            get
            {
                return _Bus;
            }
        }

        /// <summary>
        /// Bus type.
        /// </summary>
        public EBusType BusType
        {
            get
            {
                return _BusType;
            }
        }

        /// <summary>
        /// Pass-through disk.
        /// </summary>
        public CSVHostDisk PassThroughDisk
        {
            get
            {
                return _PassThroughDisk;
            }
        }

        /// <summary>
        /// Virtual disk.
        /// </summary>
        public CSVVirtualDisk VirtualDisk
        {
            get
            {
                return _VirtualDisk;
            }
        }

        /// <summary>
        /// Returns the same reference as VirtualDisk, including null for a pass-through disk.
        /// </summary>
        public CSVVirtualDisk FindVirtualDisk()
        {
            return _VirtualDisk;
        }
    }
}
