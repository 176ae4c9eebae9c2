/*
 * Runs one remote call described by a call spec and writes the reply back into that spec. Invoke
 * serialises the spec and sends it, which yields a reply string and a call context id. It then
 * parses the reply and checks that every non-serialised out param named in the request is present.
 * Next it fetches DataTable values that did not travel in the reply, using the context id. Only
 * then does it swap the reply in as the spec's out spec. The context is closed whenever it is
 * non-empty, and any failure is rethrown after tracing the method name and spec text.
 */
using System;
using System.Data;
using Cyleno.Backup.EnterpriseCollector.Common;


using Cyleno.Backup.Interaction.Management;

using Cyleno.Common.Remoting;

using Cyleno.Backup.Common;
using Cyleno.Backup.Model;


namespace Cyleno.Backup.EnterpriseCollector._65
{
  public class CVbSrvInvoker
	{
	  public CVbSrvInvoker(IRemoteCaller remoteCaller, Version vbSrvVersion)
		{
			_remoteCaller = remoteCaller;
			_vbSrvVersion = vbSrvVersion;
		}
		#region public members
    public Version VbSrvVersion
    {
      get { return _vbSrvVersion; }
    }

    public void Invoke(CCallSpec callSpec)
    {
      if (callSpec == null)
        throw new ArgumentNullException("callSpec");
      // Stays as the placeholder if Serial itself throws, so the failure trace still has spec text
      // to show.
      string callSpecStr = "N\\A";
      try
      {
        callSpecStr = callSpec.Serial();
        string returnValue;
        Guid callContextUid = _remoteCaller.Call(callSpecStr, out returnValue);
        try
        {
          COutSpec outSpec = COutSpec.Unserial(returnValue);
          CheckMandatoryOutParams(
            callSpec.OutSpec, outSpec);
          FillIncompleteParamValues(
            callContextUid, outSpec);
          // The out spec is replaced only after the check and the fill succeed; on failure the
          // caller's spec keeps the out spec it was sent with.
          callSpec.OutSpec = outSpec;
        }
        finally
        {
          // An empty id means no context was opened, so there is nothing to close; otherwise the
          // context is closed even when parsing or filling fails.
          if (callContextUid != Guid.Empty)
            _remoteCaller.CloseCallContext(callContextUid);
        }
      }
      catch (Exception exc)
      {
        CExceptionUtil.RegenTraceExc(
          exc, "Failed to invoke method [{0}]. Spec: [{1}]",
          callSpec.MethodName, callSpecStr);
        // A bare throw rethrows the same exception object, so callers see the original exception
        // and its stack trace.
        throw;
      }
    }
    #endregion

    #region private members
    private void FillIncompleteParamValues(Guid callContextUid, COutSpec outSpec)
    {
      // Without a context id there is no way to fetch param data, so non-serialised params keep
      // the values the reply held.
      if (callContextUid == Guid.Empty)
        return;
      foreach (string nsParamName in outSpec.NonSerializedParamNames)
      {
        try
        {
          CNonSerializedParam nsParam = outSpec.GetNonSerializedParam(
            nsParamName);
          // Only params typed as DataTable are fetched from the remote caller; non-serialised
          // params of any other type are left as parsed.
          if (nsParam.FullTypeName == typeof(DataTable).FullName)
          {
            DataTable dataTable = _remoteCaller.GetOutParamData(
              callContextUid, nsParamName);
            nsParam.Value = dataTable;
          }
        }
        catch (Exception exc)
        {
          CExceptionUtil.RegenTraceExc(
            exc, "Failed to retrieve\\fill incomplete param's value. ParamName: [{0}]",
            nsParamName);
          throw;
        }
      }
    }

    private void CheckMandatoryOutParams(COutSpec mandatoryOutParams, COutSpec outSpec)
    {
      // GetNonSerializedParam throws for an out param that the sent spec names and the reply lacks.
      foreach (string paramName in mandatoryOutParams.NonSerializedParamNames)
        outSpec.GetNonSerializedParam(paramName);
    }


    private IRemoteCaller _remoteCaller;
    private Version _vbSrvVersion;
    
    #endregion
  }
}
