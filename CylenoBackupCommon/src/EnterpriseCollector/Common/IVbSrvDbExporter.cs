using System;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// Exports the configuration database by update sequence number (USN).
    /// </summary>
    public interface IVbSrvDbExporter
    {
        IVbSrvDbTableExporter GetTableDataFeeder(string tableName, string[] fields, string[] computeFields, ulong startUsn, ulong endUsn);

        ulong HighestUsn { get; }

        Guid DbInstanceUid { get; }

        TimeSpan UtcOffset { get; }

        void Close();

        IVbSrvClientSponsor ClientSponsor { get; }
    }
}
