/*
 * Sends KeepAlive to one remote object: the method builds a call spec from the stored object
 * reference and the method name, passes it to the shared invoker and reads no result.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    class CVbSrvClientSponsor : IVbSrvClientSponsor
    {
        private CVbSrvInvoker _invoker;
        private CRemoteObjRef _objRef;

        public CVbSrvClientSponsor(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region IVbSrvClientSponsor Members

        public void KeepAlive()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "KeepAlive");
            _invoker.Invoke(callSpec);
        }

        #endregion
    }
}
