using System;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// An open session on a backup server and the services it hands out. Model values are passed as object.
    /// </summary>
    public interface IVbSrvSession
    {
        object GetEMInfo();

        void UpdateEMInfo(object newEMInfo);

        Guid SessionUID { get; }

        void Close();

        IVbSrvClientSponsor ClientSponsor { get; }

        IVbSrvDbExporter CreateDbExporter();

        IVbSrvLicenseService GetLicenseService();

        IVbSrvConfigService GetConfigService();

        IVbSrvJobManagementService GetJobManagementService();

        IVbSrvSecurityService GetSecurityService();

        IVbSrvHierarchyBrowserService GetHierarchyBrowserService();

        IVbSrvFileRestoreManagementService GetFileRestoreService();
    }
}
