namespace Cyleno.Backup.Core
{
    /// <summary>
    /// A host of the backup configuration, as the infrastructure tree shows it.
    /// </summary>
    public interface IHost
    {
        string Description { get; }
    }
}
