namespace Cyleno.Backup.Model
{
    /// <summary>
    /// State of a VM as the VMM server numbers it.
    /// </summary>
    public enum EVMStatus
    {
        Running = 0,
        PowerOff = 1,
        Deleting = 13,
        Stored = 102,
        Missing = 220,
        HostNotResponding = 221,
    }
}
