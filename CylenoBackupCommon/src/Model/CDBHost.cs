namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A host kept in the backup configuration.
    /// </summary>
    public class CDBHost
    {
        /// <summary>
        /// Kind of host.
        /// </summary>
        public enum EType
        {
            ScvmmServer,
            HypervCluster,
            HypervServer,
        }
    }
}
