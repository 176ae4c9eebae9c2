/*
 * Reads the catalog port and product version and sets job session retention in months.
 */
using System;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    public interface IVbSrvConfigService
    {
        int GetCatalogPort();

        Version GetProductVersion();

        void SetJobSessionsRetention(int jobSessionsRetentionInMonths);
    }
}
