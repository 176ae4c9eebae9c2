// Stand-in for the SCVMM server's object model: host groups, host clusters, hosts, VMs, their disks and volumes,
// with the property names and types that the VMM cmdlets give CylenoBackupHVAPI (it reads nested ones by
// reflection). The inventory is loaded from scvmm-data.xml; references by name or path there are linked here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ScvmmStandIn
{
    public enum VirtualizationPlatform { Unknown = 0, VirtualServer = 1, HyperV = 2, VMWareESX = 3 }

    public enum VMComputerSystemState { Running = 0, PowerOff = 1, Deleting = 13, Stored = 102, Missing = 220, HostNotResponding = 221 }

    public enum VMBusType { IDE, SCSI }

    public enum VHDType { FixedSize, DynamicallyExpanding, Differencing, LinkedPhysical }

    [XmlRoot("Vmm")]
    public class VmmData
    {
        [XmlAttribute] public string ServerName { get; set; }
        [XmlAttribute] public string ProductVersion { get; set; }
        [XmlElement("HostGroup")] public List<HostGroup> HostGroups { get; set; }
        [XmlElement("Cluster")] public List<HostCluster> Clusters { get; set; }
        [XmlElement("Host")] public List<Host> Hosts { get; set; }
        [XmlElement("VM")] public List<VM> VMs { get; set; }

        public static VmmData Load(string path)
        {
            VmmData data;
            using (var stream = File.OpenRead(path))
                data = (VmmData)new XmlSerializer(typeof(VmmData)).Deserialize(stream);
            data.Link();
            return data;
        }

        private void Link()
        {
            foreach (HostGroup group in HostGroups)
                group.ParentHostGroup = group.Path.Contains('\\') ? Find(HostGroups, g => g.Path == group.Path.Substring(0, group.Path.LastIndexOf('\\')), group.Path) : null;
            foreach (HostCluster cluster in Clusters)
                cluster.HostGroup = Find(HostGroups, g => g.Path == cluster.GroupPath, cluster.GroupPath);
            foreach (Host host in Hosts)
            {
                host.VMHostGroup = Find(HostGroups, g => g.Path == host.GroupPath, host.GroupPath);
                host.HostCluster = host.ClusterName == null ? null : Find(Clusters, c => c.Name == host.ClusterName, host.ClusterName);
                host.HostCluster?.Nodes.Add(host);
                host.OperatingSystem = host.OperatingSystem ?? OperatingSystem.None;
                // XmlSerializer leaves an array null when the file has no element for it; SCVMM answers an empty one.
                host.VMPaths = host.VMPaths ?? new string[0];
                host.Disks = host.Disks ?? new HostDisk[0];
                host.DiskVolumes = host.DiskVolumes ?? new HostVolume[0];
                foreach (HostVolume volume in host.DiskVolumes)
                    volume.MountPoints = volume.MountPoints ?? new string[0];
            }
            foreach (VM vm in VMs)
            {
                vm.VMHost = Find(Hosts, h => h.Name == vm.HostName, vm.HostName);
                vm.OperatingSystem = vm.OperatingSystem ?? OperatingSystem.None;
                vm.VirtualDiskDrives = vm.VirtualDiskDrives ?? new VirtualDiskDrive[0];
            }
        }

        private static T Find<T>(IEnumerable<T> items, Func<T, bool> match, string name)
        {
            T item = items.FirstOrDefault(match);
            if (item == null)
                throw new InvalidDataException("scvmm-data.xml names '" + name + "', which it does not hold.");
            return item;
        }
    }

    public class HostGroup
    {
        [XmlAttribute] public Guid ID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Path { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlIgnore] public HostGroup ParentHostGroup { get; set; }
        [XmlIgnore] public bool IsRoot { get { return ParentHostGroup == null; } }
    }

    public class HostCluster
    {
        [XmlAttribute] public Guid ID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlAttribute] public VirtualizationPlatform VirtualizationPlatform { get; set; }
        [XmlAttribute("Group")] public string GroupPath { get; set; }
        [XmlIgnore] public HostGroup HostGroup { get; set; }
        [XmlIgnore] public List<Host> Nodes { get; } = new List<Host>();
    }

    public class Host
    {
        [XmlAttribute] public Guid ID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlAttribute] public VirtualizationPlatform VirtualizationPlatform { get; set; }
        [XmlAttribute] public ulong TotalMemory { get; set; }
        [XmlAttribute] public ushort PhysicalCPUCount { get; set; }
        [XmlAttribute] public ushort LogicalCPUCount { get; set; }
        [XmlAttribute] public uint CPUSpeed { get; set; }
        [XmlAttribute] public string CPUManufacturer { get; set; }
        [XmlAttribute] public uint CPUArchitecture { get; set; }
        [XmlAttribute] public string CPUFamily { get; set; }
        [XmlAttribute] public byte CPUUtilization { get; set; }
        [XmlAttribute("Group")] public string GroupPath { get; set; }
        [XmlAttribute("Cluster")] public string ClusterName { get; set; }
        [XmlElement("VMPath")] public string[] VMPaths { get; set; }
        public OperatingSystem OperatingSystem { get; set; }
        [XmlElement("Disk")] public HostDisk[] Disks { get; set; }
        [XmlElement("Volume")] public HostVolume[] DiskVolumes { get; set; }
        [XmlIgnore] public HostGroup VMHostGroup { get; set; }
        [XmlIgnore] public HostCluster HostCluster { get; set; }
    }

    public class VM
    {
        [XmlAttribute] public Guid ID { get; set; }
        [XmlAttribute] public string VmID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlAttribute] public VMComputerSystemState Status { get; set; }
        [XmlAttribute] public bool IsHighlyAvailable { get; set; }
        [XmlAttribute] public bool HASVMAdditions { get; set; }
        [XmlAttribute] public bool BackupEnabled { get; set; }
        [XmlAttribute] public string ComputerName { get; set; }
        [XmlAttribute] public string VMCPath { get; set; }
        [XmlAttribute] public string VMResourceGroup { get; set; }
        [XmlAttribute] public string VMResource { get; set; }
        [XmlAttribute] public string VMConfigResource { get; set; }
        [XmlAttribute] public string Tag { get; set; }
        [XmlAttribute] public string Owner { get; set; }
        [XmlAttribute] public string OwnerSid { get; set; }
        [XmlAttribute("Host")] public string HostName { get; set; }
        public OperatingSystem OperatingSystem { get; set; }
        [XmlElement("Drive")] public VirtualDiskDrive[] VirtualDiskDrives { get; set; }
        [XmlIgnore] public Host VMHost { get; set; }
        [XmlIgnore] public Guid HostId { get { return VMHost.ID; } }
        [XmlIgnore] public string HostGroupPath { get { return VMHost.VMHostGroup.Path; } }
        [XmlIgnore] public HostDisk[] PassThroughDisks { get { return VirtualDiskDrives.Select(d => d.PassThroughDisk).Where(d => d != null).ToArray(); } }

        /// <summary>
        /// Bytes of all the VM's virtual hard disk files, each differencing chain to its base.
        /// </summary>
        [XmlIgnore]
        public long TotalSize
        {
            get
            {
                long total = 0;
                foreach (VirtualDiskDrive drive in VirtualDiskDrives)
                    for (VirtualHardDisk vhd = drive.VirtualHardDisk; vhd != null; vhd = vhd.ParentDisk)
                        total += vhd.Size;
                return total;
            }
        }
    }

    public class VirtualDiskDrive
    {
        [XmlAttribute] public Guid ID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlAttribute] public byte Bus { get; set; }
        [XmlAttribute] public VMBusType BusType { get; set; }
        public HostDisk PassThroughDisk { get; set; }
        public VirtualHardDisk VirtualHardDisk { get; set; }
    }

    public class VirtualHardDisk
    {
        [XmlAttribute] public Guid ID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlAttribute] public string Location { get; set; }
        [XmlAttribute] public long Size { get; set; }
        [XmlAttribute] public ulong MaximumSize { get; set; }
        [XmlAttribute] public VHDType VHDType { get; set; }
        public VirtualHardDisk ParentDisk { get; set; }
    }

    public class HostDisk
    {
        [XmlAttribute] public ulong Capacity { get; set; }
        [XmlAttribute] public string DeviceID { get; set; }
        [XmlAttribute] public Guid DiskID { get; set; }
        [XmlAttribute] public uint Index { get; set; }
        [XmlAttribute] public bool IsClustered { get; set; }
        [XmlAttribute] public bool IsPassThroughCapable { get; set; }
        [XmlAttribute] public bool IsSanAttached { get; set; }
        [XmlAttribute] public string Location { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public uint Signature { get; set; }
        [XmlAttribute] public string UniqueID { get; set; }
        public ClusterDisk ClusterDisk { get; set; }
    }

    public class ClusterDisk
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Online { get; set; }
        [XmlAttribute] public string OwnerNode { get; set; }
    }

    public class HostVolume
    {
        [XmlAttribute] public ulong Capacity { get; set; }
        [XmlAttribute] public ulong FreeSpace { get; set; }
        [XmlAttribute] public Guid HostVolumeID { get; set; }
        [XmlAttribute] public bool InUse { get; set; }
        [XmlAttribute] public bool IsAvailableForPlacement { get; set; }
        [XmlAttribute] public bool IsClustered { get; set; }
        [XmlAttribute] public bool IsClusterSharedVolume { get; set; }
        [XmlAttribute] public bool IsSANMigrationPossible { get; set; }
        [XmlElement("MountPoint")] public string[] MountPoints { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string VolumeLabel { get; set; }
    }

    /// <summary>
    /// A guest's or host's operating system; <see cref="None"/> stands for "no operating system".
    /// </summary>
    public class OperatingSystem
    {
        public static readonly OperatingSystem None = new OperatingSystem { Name = "None" };
        public static readonly OperatingSystem Unknown = new OperatingSystem { Name = "Unknown" };

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlAttribute] public string Architecture { get; set; }
        [XmlAttribute("Version")] public string VersionText { get; set; }
        [XmlIgnore] public Version Version { get { return new Version(VersionText); } }
    }
}
