using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.HVAPI.SCVMM;

namespace Cyleno.Backup.HVAPI
{
    /// <summary>
    /// Type of the root hv server object
    /// </summary>
    public enum HvRootServerTypes
    {
        /// <summary>
        /// System Center Virtual Machine Manager server.
        /// </summary>
        Scvmm = 0,
        /// <summary>
        /// Not a System Center Virtual Machine Manager.
        /// </summary>
        IndependentCluster,
        /// <summary>
        /// Standalone host.
        /// </summary>
        StandaloneHost,
    }

    /// <summary>
    /// Virtual machine manager version.
    /// </summary>
    public enum EVmmVersion
    {
        /// <summary>
        /// Zero means detection has not run, so a default value is never taken as a real result.
        /// </summary>
        WasNotDetected = 0,
        NotInstalled,
        Vmm2008,
        Vmm2012,
        NotSupported
    }

    /// <summary>
    /// Type of a HyperV entity.
    /// </summary>
    public enum HvEntityTypes
    {
        /// <summary>
        /// ScVmmHost, 7, is the type given to CHVRef for every host built by CSVHost.
        /// </summary>
        Host = 0,
        Vm = 1,
        FoCluster = 2,
        FoVm = 3,
        ScVmmServer = 4,
        ScVmmHostGroup = 5,
        ScVmmCluster = 6,
        ScVmmHost = 7,
        ScVmmVm = 8,
    }

    /// <summary>
    /// Cluster resource group types.
    /// </summary>
    enum ClusterResourceGroupTypes
    {
        /// <summary>
        /// Virtual machine.
        /// </summary>
        Vm = 111,
    }

    /// <summary>
    /// Constants for interacting with CHVRef object.
    /// </summary>
    public static class CHVEntityTypeStrings
    {
        /// <summary>
        /// Entity string of the type Host.
        /// </summary>
        public const String HVHostString = "HVHost";

        /// <summary>
        /// Entity string of the type Virtual machine.
        /// </summary>
        public const String HVVMString = "HVVM";

        /// <summary>
        /// Entity string of the type Failover cluster.
        /// </summary>
        public const String FOClusterString = "FOCluster";

        /// <summary>
        /// Entity string of the type Failover cluster virtual machine.
        /// </summary>
        public const String FOHVVMString = "FOHVVM";

        /// <summary>
        /// Entity string of the type SVServer.
        /// </summary>
        public const String SVServerString = "SVServer";

        /// <summary>
        /// Entity string of the type SVHostGroup.
        /// </summary>
        public const String SVHostGroupString = "SVHostGroup";

        /// <summary>
        /// Entity string of the type SVCluster.
        /// </summary>
        public const String SVClusterString = "SVCluster";

        /// <summary>
        /// Entity string of the type SVHost.
        /// </summary>
        public const String SVHostString = "SVHost";

        /// <summary>
        /// Entity string of the type SVVM.
        /// </summary>
        public const String SVVMString = "SVVM";
    }

    /// <summary>
    /// Summarized information about entity.
    /// </summary>
    public struct CHVBaseInfo
    {
        /// <summary>
        /// Name of entity.
        /// </summary>
        public string Name;
        /// <summary>
        /// Unique identifier of entity.
        /// </summary>
        public string UUID;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="UUID">Unique identifier of entity.</param>
        /// <param name="Name">Name of entity.</param>
        public CHVBaseInfo(string UUID, string Name)
        {
            // The constructor takes UUID first and Name second, the reverse of the field order;
            // swapping the arguments goes unnoticed by the compiler.
            this.UUID = UUID;
            this.Name = Name;
        }
    }

    /// <summary>
    /// Base class for any objects in a virtual machine manager object model.
    /// </summary>
    public class CHVBase
    {
        private string _Name;
        private string _UUID;

        /// <summary>
        /// Name of entity.
        /// </summary>
        public String Name
        {
            get
            {
                return _Name;
            }
        }

        /// <summary>
        /// Unique identifier for the entity.
        /// </summary>
        public String UUID
        {
            get
            {
                return _UUID;
            }
        }

        /// <summary>
        /// Initialize base state.
        /// </summary>
        /// <param name="Ref">Reference to HyperV object.</param>
        /// <param name="BaseInfo">Basic state.</param>
        public void Init(CHVRef Ref, CHVBaseInfo BaseInfo)
        {
            // Init has no guard, so calling it again replaces the reference, UUID and name.
            this._Ref = Ref;
            _UUID = BaseInfo.UUID;
            _Name = BaseInfo.Name;
        }

        /// <summary>
        /// Reference stays null until Init has been called.
        /// </summary>
        private CHVRef _Ref;
        /// <summary>
        /// Get CHV reference object.
        /// </summary>
        public CHVRef Reference
        {
            get
            {
                return _Ref;
            }
        }
    }

    /// <summary>
    /// State of a virtual machine.
    /// </summary>
    enum VMComputerSystemState
    {
        /// <summary>
        /// This value is formatted into the VM status filters in CSVHost and CSVServer, so changing
        /// it changes which VMs are skipped.
        /// </summary>
        Stored = 102,
        Missed = 103,
    }
}
