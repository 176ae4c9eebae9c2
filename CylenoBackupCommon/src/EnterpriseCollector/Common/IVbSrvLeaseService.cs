using System;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// Leases that keep server-side restore resources alive for a time to live.
    /// </summary>
    public interface IVbSrvLeaseService
    {
        Guid CreateLease(TimeSpan ttl, Guid sessionId);

        void DestroyLease(Guid leaseId);

        void KeepAlive(Guid leaseId);

        TimeSpan GetTTL(Guid leaseId);
    }
}
