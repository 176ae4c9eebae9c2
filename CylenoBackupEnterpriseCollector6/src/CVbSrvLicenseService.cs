/*
 * Client-side proxy for a remote license service. Each method names a remote method on the held
 * object reference, adds its arguments as named in-params and runs the spec through the shared
 * invoker. GetLicense is the only method that reads a result back from the reply.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Model;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
  internal class CVbSrvLicenseService : IVbSrvLicenseService
  {
    public CVbSrvLicenseService(CVbSrvInvoker invoker, CRemoteObjRef objRef)
    {
      _invoker = invoker;
      _objRef = objRef;
    }

    #region IVbSrvLicenseService Members
    void IVbSrvLicenseService.SetLicense(string serializedLicense)
    {
      CCallSpec callSpec = CCallSpec.Make(_objRef, "SetLicense");
      callSpec.InParams.Add("serializedLicense", serializedLicense);
      _invoker.Invoke(callSpec);
    }

    void IVbSrvLicenseService.RevokeLicense(string[] licenseHostsUids)
    {
      CCallSpec callSpec = CCallSpec.Make(_objRef, "RevokeLicense");
      callSpec.InParams.Add("licenseHostsUids", licenseHostsUids);
      _invoker.Invoke(callSpec);
    }

    string IVbSrvLicenseService.GetLicense()
    {
      CCallSpec callSpec = CCallSpec.Make(_objRef, "GetLicense");
      _invoker.Invoke(callSpec);

      // The license comes back as text through the reply's return value.
      string result = callSpec.OutSpec.ReturnValue.ToString();
      return result;
    }

    void IVbSrvLicenseService.SetEnterpriseServer(CVbSrvEntServerInfo enterpriseServerInfo)
    {
      CCallSpec callSpec = CCallSpec.Make(_objRef, "SetEnterpriseServer");

      // A null enterpriseServerInfo throws here, before any remote call is made. Its three fields
      // are copied into a CEnterpriseServerInfo, and that is sent in its serialized form.
      CEnterpriseServerInfo entServerInfo = new CEnterpriseServerInfo(
        enterpriseServerInfo.IsConnected, 
        enterpriseServerInfo.ServerName, 
        enterpriseServerInfo.Url);

      callSpec.InParams.Add("enterpriseServerInfo", CEnterpriseServerInfo.Serialize(entServerInfo));
      _invoker.Invoke(callSpec);
    }

    void IVbSrvLicenseService.ResetEnterpriseServer()
    {
      // Takes no arguments; only the method name travels to the remote object.
      CCallSpec callSpec = CCallSpec.Make(_objRef, "ResetEnterpriseServer");
      _invoker.Invoke(callSpec);
    }
    #endregion

    #region Private Members
    private CVbSrvInvoker _invoker;
    private CRemoteObjRef _objRef;
    #endregion
  }
}
