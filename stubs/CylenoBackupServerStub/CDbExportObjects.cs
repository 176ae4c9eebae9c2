// Stand-in for the backup server's database exporter: the tables of BackupServer.xml, each row with its
// update sequence number (column "usn"), and the objects deleted from them (<Deleted Id Usn/>).
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Cyleno.Backup.Common;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.ServerStub
{
    internal class CDbExporterObject : CServerObject
    {
        public CDbExporterObject(CStubSession session) : base(session) { }

        public ulong HighestUsn
        {
            get
            {
                return Server.Tables.Values.SelectMany(t => t.Rows.Cast<DataRow>()).Select(r => Convert.ToUInt64(r["usn"]))
                    .Concat(Data.Elements("Table").Elements("Deleted").Select(d => (ulong)d.Attribute("Usn"))).DefaultIfEmpty().Max();
            }
        }

        public Guid DbInstanceUid { get { return (Guid)Data.Attribute("DbInstanceUid"); } }

        public TimeSpan UtcOffset { get { return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now); } }

        public CRemoteObjRef ClientSponsor { get { return Server.Register("Management.IClientSponsor", new CSponsorObject(Session)); } }

        /// <summary>
        /// fields are the table's stored columns, computeFields its computed ones (with an expression).
        /// </summary>
        public CRemoteObjRef GetTableDataFeeder(string tableName, string[] fields, string[] computeFields, ulong startUsn, ulong endUsn)
        {
            DataTable table;
            if (!Server.Tables.TryGetValue(tableName, out table))
                throw ExceptionFactory.Create("Table [{0}] is not found.", tableName);
            foreach (string field in fields.Concat(computeFields))
                if (!table.Columns.Contains(field) || (table.Columns[field].Expression.Length > 0) != computeFields.Contains(field))
                    throw ExceptionFactory.Create("Table [{0}] has no {1} column [{2}].", tableName, computeFields.Contains(field) ? "computed" : "stored", field);
            return Server.Register("Management.IDbTableExporter", new CTableExporterObject(Session, table, fields.Concat(computeFields).ToArray(), startUsn, endUsn));
        }

        public void Close() { Server.Unregister(this); }
    }

    /// <summary>
    /// The rows and deletions of one table whose USN lies in [startUsn, endUsn].
    /// </summary>
    internal class CTableExporterObject : CServerObject
    {
        private readonly DataTable _table;
        private readonly string[] _columns;
        private readonly ulong _startUsn;
        private readonly ulong _endUsn;

        public CTableExporterObject(CStubSession session, DataTable table, string[] columns, ulong startUsn, ulong endUsn) : base(session)
        {
            _table = table;
            _columns = columns;
            _startUsn = startUsn;
            _endUsn = endUsn;
        }

        public DataTable GetUpdatedOrChangedData()
        {
            var result = new DataTable(_table.TableName);
            foreach (string column in _columns)
                result.Columns.Add(column, _table.Columns[column].DataType);
            string filter = string.Format(CultureInfo.InvariantCulture, "usn >= {0} AND usn <= {1}", _startUsn, _endUsn);
            foreach (DataRow row in _table.Select(filter, "usn"))
                result.Rows.Add(_columns.Select(c => row[c]).ToArray());
            return result;
        }

        public Guid[] GetDeletedObjects()
        {
            return Data.Elements("Table").First(t => (string)t.Attribute("Name") == _table.TableName).Elements("Deleted")
                .Where(d => (ulong)d.Attribute("Usn") >= _startUsn && (ulong)d.Attribute("Usn") <= _endUsn).Select(d => (Guid)d.Attribute("Id")).ToArray();
        }

        public void Dispose() { Server.Unregister(this); }
    }
}
