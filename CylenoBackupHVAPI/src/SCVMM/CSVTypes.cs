using System;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Processor architecture.
    /// </summary>
    public enum EArchitecture
    {
        /// <summary>
        /// The values are kept explicit and negative for unknown, so they can be matched by number.
        /// </summary>
        EUnknown = -1,
        EX86 = 0,
        EAMD64 = 1,
    }

    /// <summary>
    /// Operating system product type.
    /// </summary>
    public enum EProductType
    {
        EUnknown = 0,
        EWorkstation = 1,
        EDomainController = 2,
        EServer = 3,
    }

    /// <summary>
    /// Type of a virtual disk.
    /// </summary>
    public enum EVirtualDiskType
    {
        EFixed = 0,
        EDynamic = 1,
        EDifferencing = 2,
        ELinkedPhysical = 3,
        EUnknown = 4,
    }

    /// <summary>
    /// Virtualization platform of a host.
    /// </summary>
    public enum EVirtualizationPlatform
    {
        /// <summary>
        /// Zero is EUnknown, so a default-initialised value reads as unknown.
        /// </summary>
        EUnknown = 0,
        EHyperV = 1,
        EVMWareESX = 2,
        EVMWareVC3 = 3,
        EVirtualServer = 4,
    }

    /// <summary>
    /// Windows edition.
    /// </summary>
    public enum EWindowsEdition
    {
        EUnknown = -1,
        EStandard = 0,
        EEnterprise = 1,
        EDatacenter = 2,
        EWeb = 3,
        ESmallBusiness = 4,
    }
}
