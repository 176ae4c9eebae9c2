/*
 * Client wrapper for a remote table exporter: it fetches changed rows as a DataTable and deleted
 * object ids as a Guid array, and disposing it tells the remote object to dispose.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Common.Remoting;
using System;
using System.Data;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    class CVbSrvTableExporter : IVbSrvDbTableExporter, IDisposable
    {
        CVbSrvInvoker _invoker;
        CRemoteObjRef _objRef;

        public CVbSrvTableExporter(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region IDbTableExporter Members

        DataTable IVbSrvDbTableExporter.GetUpdatedOrChangedData()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetUpdatedOrChangedData");

            _invoker.Invoke(callSpec);

            // Reads ReturnValueNonSerialized, unlike the other reads in these wrappers, which use
            // ReturnValue.
            return callSpec.OutSpec.ReturnValueNonSerialized.ToDataTable();
        }

        Guid[] IVbSrvDbTableExporter.GetDeletedObjects()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetDeletedObjects");

            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuidArray();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// This is an explicit implementation, so it runs through an IDisposable reference such as
        /// a using block, and each call sends another remote Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "Dispose");

            _invoker.Invoke(callSpec);
        }

        #endregion
    }
}
