namespace Cyleno.Backup.Model
{
    /// <summary>
    /// Kind of a VSS provider, with the values VSS gives them.
    /// </summary>
    public enum EVssProviderType
    {
        Unknown = 0,
        System = 1,
        Software = 2,
        Hardware = 3,
        Fileshare = 4,
    }
}
