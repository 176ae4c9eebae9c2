using System;
using System.Data;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// The rows of one table changed, and the objects deleted, within a USN range.
    /// </summary>
    public interface IVbSrvDbTableExporter
    {
        DataTable GetUpdatedOrChangedData();

        Guid[] GetDeletedObjects();
    }
}
