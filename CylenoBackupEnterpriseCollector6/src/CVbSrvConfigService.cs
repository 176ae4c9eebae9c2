/*
 * Forwards three configuration calls to a remote object through the invoker handed in by the
 * session. Each call builds a call spec that names the remote method and invokes it, and the two
 * getters then convert OutSpec.ReturnValue to the C# return type.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    class CVbSrvConfigService : IVbSrvConfigService
    {
        private CVbSrvInvoker _invoker;
        private CRemoteObjRef _objRef;

        public CVbSrvConfigService(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region IConfigService Members

        int IVbSrvConfigService.GetCatalogPort()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetCatalogPort");

            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToInt32();
        }

        #region IConfigService Members

        System.Version IVbSrvConfigService.GetProductVersion()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetProductVersion");

            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToVersion();
        }

        #endregion

        void IVbSrvConfigService.SetJobSessionsRetention(int jobSessionsRetentionInMonths)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "SetJobSessionsRetention");
            // The month count is widened to long before it is added, so 12 goes out as 12L.
            callSpec.InParams.Add("months", (long)jobSessionsRetentionInMonths);

            _invoker.Invoke(callSpec);
        }

        #endregion
    }
}
