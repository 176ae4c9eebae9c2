/*
 * Client wrapper for one remote management session and the factory for its service wrappers. The
 * constructor builds a single invoker from the session's remote caller and the server version.
 * Every method passes that same invoker on, so all services from one session share one caller.
 * Each factory method invokes a remote getter, converts its return value to a remote object
 * reference and wraps it in the matching class. Each property read or factory call makes a new
 * round trip and creates a new wrapper.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Backup.Model;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    class CVbSrvSession : IVbSrvSession
    {
        private ISession _sess;
        private CRemoteObjRef _objRef;
        private CVbSrvInvoker _invoker;

        public CVbSrvSession(ISession sess, System.Version vbSrvVersion)
        {
            _sess = sess;
            // Calls on the session itself target this reference, keyed by the session's own UID.
            _objRef = new CRemoteObjRef("Management.ISession", sess.SessionUID);
            // CVbSrvJobManagementService.GetJobs reads VbSrvVersion from this invoker.
            _invoker = new CVbSrvInvoker(sess.GetRemoteCaller(), vbSrvVersion);
        }

        object IVbSrvSession.GetEMInfo()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetEMInfo");

            _invoker.Invoke(callSpec);

            return CEnterpriseManagerInfo.Unserial(callSpec.OutSpec.ReturnValue.ToString());
        }

        void IVbSrvSession.UpdateEMInfo(object newEMInfoObj)
        {
            CEnterpriseManagerInfo newEMInfo = (CEnterpriseManagerInfo)newEMInfoObj;

            // Calls the remote TryUpdateEMInfo with the info as a serialized string and reads no
            // result; a newEMInfoObj of another type throws InvalidCastException before any call
            // spec is made.
            CCallSpec callSpec = CCallSpec.Make(_objRef, "TryUpdateEMInfo");
            callSpec.InParams.Add("newEMInfo", newEMInfo.Serial());

            _invoker.Invoke(callSpec);
        }

        System.Guid IVbSrvSession.SessionUID
        {
            get
            {
                // Asks the server on each read instead of reusing the UID held by the wrapped
                // session.
                CCallSpec callSpec = CCallSpec.Make(_objRef, "get_SessionUID");

                _invoker.Invoke(callSpec);

                return callSpec.OutSpec.ReturnValue.ToGuid();
            }
        }

        #region IVbSrvSession Members
        IVbSrvDbExporter IVbSrvSession.CreateDbExporter()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "CreateDbExporter");

            _invoker.Invoke(callSpec);

            // CVbSrvDbExporter receives the shared invoker and the exporter's object reference
            // taken from the reply.
            return new CVbSrvDbExporter(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }
        #endregion

        #region IVbSrvSession Members
        IVbSrvLicenseService IVbSrvSession.GetLicenseService()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetLicenseService");

            _invoker.Invoke(callSpec);

            return new CVbSrvLicenseService(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }
        #endregion

        #region IVbSrvSession Members

        IVbSrvClientSponsor IVbSrvSession.ClientSponsor
        {
            get
            {
                // Every read makes a remote call and returns a fresh sponsor wrapper, so keep the
                // result when calling KeepAlive repeatedly.
                CCallSpec callSpec = CCallSpec.Make(_objRef, "get_ClientSponsor");

                _invoker.Invoke(callSpec);

                return new CVbSrvClientSponsor(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
            }
        }

        #endregion

        #region IVbSrvSession Members

        IVbSrvConfigService IVbSrvSession.GetConfigService()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetConfigService");

            _invoker.Invoke(callSpec);

            return new CVbSrvConfigService(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }

        #endregion

        #region IVbSrvSession Members

        IVbSrvJobManagementService IVbSrvSession.GetJobManagementService()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetJobManagementService");
            _invoker.Invoke(callSpec);

            return new CVbSrvJobManagementService(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }

        #endregion

        #region IVbSrvSession Members

        IVbSrvSecurityService IVbSrvSession.GetSecurityService()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetSecurityService");
            _invoker.Invoke(callSpec);

            return new CVbSrvSecurityService(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }

        #endregion

        #region IVbSrvSession Members
        IVbSrvHierarchyBrowserService IVbSrvSession.GetHierarchyBrowserService()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetHierarchyBrowserService");
            _invoker.Invoke(callSpec);

            return new CVbSrvHierarchyBrowserService(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }
        #endregion

        IVbSrvFileRestoreManagementService IVbSrvSession.GetFileRestoreService()
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetFileRestoreService");
            _invoker.Invoke(callSpec);

            // The file restore wrapper returned here also answers the lease calls, through the
            // same object reference.
            return new CVbSrvFileRestoreManagementService(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
        }




        #region IVbSrvSession Members

        void IVbSrvSession.Close()
        {
            // Sends Close for the session object; the wrapped session and any services already
            // handed out are not touched locally.
            CCallSpec callSpec = CCallSpec.Make(_objRef, "Close");

            _invoker.Invoke(callSpec);
        }

        #endregion
	}

}
