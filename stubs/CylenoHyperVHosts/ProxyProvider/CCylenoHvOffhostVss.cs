// Stand-in: VSS of the off-host proxy, which imports a snapshot made on a Hyper-V host. The import works
// when the off-host (its inventory node) has the hardware provider that made the snapshot.
using System;
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.ProxyProvider
{
    public class CCylenoHvOffhostVss
    {
        private readonly XmlElement _offhost;
        private readonly Dictionary<Guid, Guid> _importedByOperation = new Dictionary<Guid, Guid>();
        private readonly List<Guid> _openSnapshots = new List<Guid>();

        internal CCylenoHvOffhostVss(XmlElement offhost)
        {
            _offhost = offhost;
        }

        /// <summary>
        /// Imports the snapshot set; the operation is done when this returns.
        /// </summary>
        public CCylenoHvAsyncOp BeginSnapshotImportEx(string backupDoc, string setXml, string requester)
        {
            Guid operationId = Guid.NewGuid();
            XmlDocument set = new XmlDocument();
            set.LoadXml(setXml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(backupDoc);
            string providerId = set.DocumentElement.GetAttribute("ProviderId");
            XmlElement provider = (XmlElement)_offhost.SelectSingleNode(string.Format("Provider[@Id='{0}'][@Type='Hardware']", providerId));
            if (doc.DocumentElement.GetAttribute("SnapshotSetId") != set.DocumentElement.GetAttribute("Id"))
                return new CCylenoHvAsyncOp(operationId, "The backup components document doesn't describe this snapshot set.");
            if (provider == null)
                return new CCylenoHvAsyncOp(operationId, string.Format("VSS provider '{0}' is not installed on off-host '{1}'.",
                    providerId, _offhost.GetAttribute("Name")));
            Guid snapshotId = Guid.NewGuid();
            _importedByOperation[operationId] = snapshotId;
            _openSnapshots.Add(snapshotId);
            return new CCylenoHvAsyncOp(operationId, null);
        }

        public Guid GetSnapshotIDByOperationID(Guid operationId)
        {
            Guid snapshotId;
            if (!_importedByOperation.TryGetValue(operationId, out snapshotId))
                throw ExceptionFactory.Create("Operation '{0}' imported no snapshot.", operationId);
            return snapshotId;
        }

        public void CloseSnapshot(Guid snapshotId)
        {
            if (!_openSnapshots.Remove(snapshotId))
                throw ExceptionFactory.Create("Snapshot '{0}' is not open on off-host '{1}'.", snapshotId, _offhost.GetAttribute("Name"));
        }
    }
}
