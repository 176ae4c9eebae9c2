using System;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// One backup server, whatever its release.
    /// </summary>
    public interface IVbSrvService
    {
        Version GetSrvVersion();

        IVbSrvSession OpenSession();
    }
}
