using System;
using System.Collections.Generic;
using System.Management.Automation;
using Cyleno.Backup.HVAPI.Wrappers;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Corresponds to Microsoft.SystemCenter.VirtualMachineManager.Host object in scvmm
    /// This class aggregates information about CSVHost
    /// </summary>
    public class CSVHost : CHVBase
    {
        private CSVHostGroup _ParentGroup;
        private CSVServer _Server;
        private PSObject _Object;
        private String _Name;
        private Guid _ID;
        private ulong? _TotalMemory;
        private String _Description;
        private CSVOperatingSystem _OperatingSystem;
        private CSVCPUInfo _CPUInfo;
        private EVirtualizationPlatform? _VirtualizationPlatform;
        private String[] _VMPaths;
        private CSVHostDisk[] _HostDisks;
        private CSVHostVolume[] _HostVolumes;

        #region Construction

        /// <summary>
        /// Constructs VMM host object with specified VMM server
        /// Reads the basic properties of the host
        /// </summary>
        /// <param name="server">The server that the host belongs to </param>
        /// <param name="obj">The PSObject describing the host</param>
        internal CSVHost(CSVServer server, PSObject obj)
        {
            // Refresh runs last because it reads _Object and _Server, so both must be set before
            // the call.
            _Server = server;
            _Object = obj;
            Refresh();
        }

        /// <summary>
        /// Constructs VMM host object within the specified host group
        /// Reads the basic properties of the host
        /// </summary>
        /// <param name="Parent">The host group that the host belongs to</param>
        /// <param name="obj">The PSObject describing the host</param>
        internal CSVHost(CSVHostGroup Parent, PSObject obj)
        {
            _ParentGroup = Parent;
            // The server is taken from the parent group, so Parent must not be null here.
            _Server = _ParentGroup.Server;
            _Object = obj;
            Refresh();
        }

        #endregion

        /// <summary>
        /// Refreshes basic properties
        /// </summary>
        public void Refresh()
        {
            try
            {
                // Only Name and ID are read eagerly; every other property is filled on first
                // access.
                _Name = (String)_Object.Properties["Name"].Value;
                _ID = (Guid)_Object.Properties["ID"].Value;

                // The reference ties the host to its server by name and to its ID as a string, so
                // the same host read twice gets an equal reference.
                Init(new CHVRef(HvEntityTypes.ScVmmHost, _Server.ServerName, _ID.ToString()),
                    new CHVBaseInfo(_ID.ToString(), _Name));
                Log.Message("Host name: {0}", _Name);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                // The exception is logged and rethrown unchanged, so callers still see the
                // original failure.
                throw;
            }
        }

        /// <summary>
        /// Searches for all VMs assigned to this host (even from different clusters).
        /// Get-VM -VmHost -where
        /// </summary>
        public CSVVM[] GetAllVMs()
        {
            try
            {
            List<CSVVM> vms = new List<CSVVM>();

            // The host name is placed inside double quotes, so a name that itself holds a quote
            // would break the command.
            string GetVMCmd = string.Format(@"Get-VM -VmHost ""{0}""", _Name);
            // Doubled braces produce literal braces in the script block. Stored is compared as its
            // number, 102, while the other states are compared by name; a VM is skipped if any one
            // of these matches.
            string FilterVMCmd = string.Format(@"Where {{ ($_.Status -ne {0})  -and ($_.Status -ne ""Missing"") -and ($_.Status -ne ""Deleting"") -and ($_.Status -ne ""HostNotResponding"")}}",
                (Int32)VMComputerSystemState.Stored);
            // The filter runs in the PowerShell pipeline, so excluded VMs never reach this
            // process.
            CVmmQuery vmmQuery = CVmmQuery.CreatePipeQuery(GetVMCmd, FilterVMCmd);
            System.Collections.ObjectModel.Collection<PSObject> results = _Server.Invoker.Invoke(vmmQuery);

            foreach (PSObject psobj in results)
            {
                vms.Add(new CSVVM(this, psobj));
            }
            Log.Message("Total VMS: {0}", vms.Count);
            return vms.ToArray();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Searches for VMs assigned to this host (without clusters).
        /// Get-VM -VMHost -!IsHighlyAvailable -where
        /// </summary>
        public CSVVM[] GetVMs()
        {
            Log.Message("GetVMs");
            try
            {
            List<CSVVM> vms = new List<CSVVM>();

            string GetVMCmd = string.Format(@"Get-VM -VmHost ""{0}""", _Name);
            // Same filter as GetAllVMs plus !IsHighlyAvailable, so clustered VMs are left out.
            string FilterVMCmd = string.Format(@"Where {{ ($_.Status -ne {0}) -and (!$_.IsHighlyAvailable) -and ($_.Status -ne ""Missing"") -and ($_.Status -ne ""Deleting"") -and ($_.Status -ne ""HostNotResponding"")}}",
                (Int32)VMComputerSystemState.Stored);
            CVmmQuery vmmQuery = CVmmQuery.CreatePipeQuery(GetVMCmd, FilterVMCmd);
            System.Collections.ObjectModel.Collection<PSObject> results = _Server.Invoker.Invoke(vmmQuery);

            foreach (PSObject psobj in results)
            {
                vms.Add(new CSVVM(this, psobj));
            }
            Log.Message("Total VMS: {0}", vms.Count);
            return vms.ToArray();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                throw;                                                                                                            
            }
        }

        #region Private methods

        /// <summary>
        /// Reads the TotalMemory property.
        /// </summary>
        private void FillTotalMemory()
        {
            // The unboxing cast needs a boxed ulong; a value of any other type throws.
            _TotalMemory = (ulong)_Object.Properties["TotalMemory"].Value;
        }

        private void FillDescription()
        {
            _Description = (String)_Object.Properties["Description"].Value;
        }

        private void FillOperatingSystem()
        {
            _OperatingSystem = new CSVOperatingSystem(_Object.Properties["OperatingSystem"].Value);
        }

        private void FillCPUInfo()
        {
            // The whole property collection is passed because CPU details span several host
            // properties.
            _CPUInfo = new CSVCPUInfo(_Object.Properties);
        }

        private void FillVirtualizationPlatform()
        {
            // The value is matched by its string form, so an enum or a string from the server both
            // map the same way.
            _VirtualizationPlatform = ConvertVirtualizationPlatform(
                _Object.Properties["VirtualizationPlatform"].Value.ToString());
        }

        /// <summary>
        /// Any name not listed, including a new platform, becomes EUnknown rather than failing.
        /// </summary>
        private EVirtualizationPlatform ConvertVirtualizationPlatform(String PlatString)
        {
            switch (PlatString)
            {
                case "HyperV": return EVirtualizationPlatform.EHyperV;
                case "VMWareESX": return EVirtualizationPlatform.EVMWareESX;
                case "VMWareVC3": return EVirtualizationPlatform.EVMWareVC3;
                case "VirtualServer": return EVirtualizationPlatform.EVirtualServer;
                default: return EVirtualizationPlatform.EUnknown; //Unknown
            }
        }

        private void FillVMPaths()
        {
            _VMPaths = (String[])_Object.Properties["VMPaths"].Value;
        }

        private void FillHostDisks()
        {
            List<CSVHostDisk> hostDisks = new List<CSVHostDisk>();
            // A null Disks value makes the foreach throw, and the field then stays null, so the
            // next access tries again.
            System.Collections.IEnumerable Disks = 
                (System.Collections.IEnumerable)_Object.Properties["Disks"].Value;
            foreach (Object Disk in Disks)
                hostDisks.Add(new CSVHostDisk(Disk));
            _HostDisks = hostDisks.ToArray();
        }

        private void FillHostVolumes()
        {
            List<CSVHostVolume> volumes = new List<CSVHostVolume>();
            System.Collections.IEnumerable Volumes =
                (System.Collections.IEnumerable)_Object.Properties["DiskVolumes"].Value;
            // Each element is read through reflection by CSVHostVolume, so any object with the
            // expected public properties works.
            foreach (Object Volume in Volumes)
                volumes.Add(new CSVHostVolume(Volume));
            _HostVolumes = volumes.ToArray();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Server of the host
        /// </summary>
        public CSVServer Server { get { return _Server; } }

        /// <summary>
        /// Gets the host name
        /// </summary>
        public String Name { get { return _Name; } }

        /// <summary>
        /// Gets the host ID
        /// </summary>
        public Guid ID { get { return _ID; } }

        /// <summary>
        /// Total system memory
        /// </summary>
        public UInt64 TotalMemory
        {
            // Nullable fields mark "not read yet"; a value type such as 0 memory is still cached
            // once read.
            get { if (_TotalMemory == null) FillTotalMemory(); return _TotalMemory.Value; }
        }

        /// <summary>
        /// Description of the host
        /// </summary>
        public String Description
        {
            // A description read as null is read again on every access, since null also means not
            // yet read.
            get { if (_Description == null) FillDescription(); return _Description; }
        }

        /// <summary>
        /// Operating system of the host
        /// </summary>
        public CSVOperatingSystem OperatingSystem
        {
            get
            {
                if (null == _OperatingSystem)
                    FillOperatingSystem();
                return _OperatingSystem;
            }
        }

        /// <summary>
        /// CPU information of the host
        /// </summary>
        public CSVCPUInfo CPUInfo
        {
            get
            {
                if (null == _CPUInfo)
                    FillCPUInfo();
                return _CPUInfo;
            }
        }

        /// <summary>
        /// Virtualization platform that host is configured for
        /// </summary>
        public EVirtualizationPlatform VirtualizationPlatform
        {
            get { if (null == _VirtualizationPlatform ) FillVirtualizationPlatform(); return _VirtualizationPlatform.Value; }
        }

        /// <summary>
        /// Hyper-V enabled flag
        /// </summary>
        public bool HyperVEnabled
        {
            get
            {
                // Reading VirtualizationPlatform here may trigger its first lazy load.
                if (VirtualizationPlatform == EVirtualizationPlatform.EHyperV)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The VM paths in the host
        /// </summary>
        public String[] VMPaths
        {
            // Same as Description: a null value from the server is never cached.
            get { if (null == _VMPaths) FillVMPaths(); return _VMPaths; }
        }

        /// <summary>
        /// Disks of the host
        /// </summary>
        public CSVHostDisk[] HostDisks
        {
            get { if (null == _HostDisks) FillHostDisks(); return _HostDisks; }
        }

        /// <summary>
        /// CSV volumes
        /// </summary>
        public CSVHostVolume[] HostVolumes
        {
            get { if (null == _HostVolumes) FillHostVolumes(); return _HostVolumes; }
        }

        #endregion
    }
}
