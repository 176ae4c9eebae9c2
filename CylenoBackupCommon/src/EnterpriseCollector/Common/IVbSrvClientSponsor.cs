namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// Keeps a server-side object alive while the client uses it.
    /// </summary>
    public interface IVbSrvClientSponsor
    {
        void KeepAlive();
    }
}
