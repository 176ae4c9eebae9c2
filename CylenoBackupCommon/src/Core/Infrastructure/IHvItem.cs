namespace Cyleno.Backup.Core.Infrastructure
{
    /// <summary>
    /// An item of the Hyper-V part of the backup infrastructure tree (a host, a cluster, ...).
    /// </summary>
    public interface IHvItem
    {
        string Id { get; }

        string Name { get; }

        /// <summary>
        /// The host through which the item is reached.
        /// </summary>
        IHost ConnHost { get; }
    }
}
