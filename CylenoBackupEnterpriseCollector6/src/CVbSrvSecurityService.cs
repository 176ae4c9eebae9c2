/*
 * Client wrapper for a remote security object with a single call, which sends a user name, a
 * password and two flags and rebuilds the reply as credentials.
 */
using Cyleno.Backup.Common;
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    public class CVbSrvSecurityService : IVbSrvSecurityService
    {
        private CVbSrvInvoker _invoker;
        private CRemoteObjRef _objRef;

        public CVbSrvSecurityService(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region ISecurityService Members

        object IVbSrvSecurityService.CryptCredentials(string username, string password, bool currentUser, bool isLocalProtect)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "CryptCredentials");
            callSpec.InParams.Add("username", username);
            callSpec.InParams.Add("password", password);
            callSpec.InParams.Add("currentUser", currentUser);
            callSpec.InParams.Add("isLocalProtect", isLocalProtect);

            _invoker.Invoke(callSpec);

            // The reply is a string, turned into a credentials object by CCredentials.Deserialize
            // and returned typed as object.
            return CCredentials.Deserialize(callSpec.OutSpec.ReturnValue.ToString());
        }

        #endregion
    }
}
