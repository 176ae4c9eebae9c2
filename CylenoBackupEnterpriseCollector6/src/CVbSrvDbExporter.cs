/*
 * Client-side proxy for a remote database exporter. Each member builds a call spec naming a remote
 * method on the held object reference, adds its arguments as named in-params and hands the spec to
 * the shared invoker, which replaces the spec's out spec with the reply. Results are read from the
 * reply's return value. Members that return remote objects wrap the returned reference in a new
 * proxy that shares the same invoker, so the whole object graph goes through one invoker.
 */
using System;

using Cyleno.Backup.EnterpriseCollector.Common;



using Cyleno.Common.Remoting;


namespace Cyleno.Backup.EnterpriseCollector._65
{
  internal class CVbSrvDbExporter : IVbSrvDbExporter
  {
    public CVbSrvDbExporter(CVbSrvInvoker invoker, CRemoteObjRef objRef)
    {
      _invoker = invoker;
      _objRef = objRef;
    }

    #region IVbSrvDbExporter Members

    IVbSrvDbTableExporter IVbSrvDbExporter.GetTableDataFeeder(
      string tableName, string[] fields, string[] computeFields, ulong startUsn,  
      ulong endUsn)
    {
      CCallSpec callSpec = CCallSpec.Make(_objRef, "GetTableDataFeeder");
      callSpec.InParams.Add("tableName", tableName);
      callSpec.InParams.Add("fields", fields);
      callSpec.InParams.Add("computeFields", computeFields);
      callSpec.InParams.Add("startUsn", startUsn);
      callSpec.InParams.Add("endUsn", endUsn);
      _invoker.Invoke(callSpec);

      // A new table exporter proxy is built on each call around whatever reference the reply
      // carries, so two calls with the same arguments give two separate proxies.
      return new CVbSrvTableExporter(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
    }

    ulong IVbSrvDbExporter.HighestUsn
    {
      get 
      {
        // Property reads are sent as calls to the accessor method name, such as get_HighestUsn, so
        // every read of this property makes a remote round trip and nothing is cached here.
        CCallSpec callSpec = CCallSpec.Make(_objRef, "get_HighestUsn");
        _invoker.Invoke(callSpec);

        return callSpec.OutSpec.ReturnValue.ToUInt64();
      }
    }

    Guid IVbSrvDbExporter.DbInstanceUid
    {
      get 
      {
        CCallSpec callSpec = CCallSpec.Make(_objRef, "get_DbInstanceUid");
        _invoker.Invoke(callSpec);

        return callSpec.OutSpec.ReturnValue.ToGuid();
      }
    }

    TimeSpan IVbSrvDbExporter.UtcOffset
    {
      get 
      {
        CCallSpec callSpec = CCallSpec.Make(_objRef, "get_UtcOffset");
        _invoker.Invoke(callSpec);

        return callSpec.OutSpec.ReturnValue.ToTimeSpan();
      }
    }

    void IVbSrvDbExporter.Close()
    {
      CCallSpec callSpec = CCallSpec.Make(_objRef, "Close");
      _invoker.Invoke(callSpec);
    }

    IVbSrvClientSponsor IVbSrvDbExporter.ClientSponsor
    {
      get
      {
        CCallSpec callSpec = CCallSpec.Make(_objRef, "get_ClientSponsor");
        _invoker.Invoke(callSpec);

        // The sponsor proxy is created per read, like the table exporter, and reuses this object's
        // invoker.
        return new CVbSrvClientSponsor(_invoker, callSpec.OutSpec.ReturnValue.ToRemoteObjRef());
      }
    }

    #endregion

    #region Private Members
    private CVbSrvInvoker _invoker;
    private CRemoteObjRef _objRef;
    #endregion
  }
}
