/*
 * Sends a named procedure call to one out-of-process tool through a shared RPC invoker. Call wraps
 * the caller's arguments as the "ToolRequest" child of an envelope that also carries the tool id
 * and procedure name. It sends the envelope under the fixed "SendCommandOutOfProcTool" command and
 * returns only the reply's "ToolResponse" child.
 */
using System;
using Cyleno.Backup.ProxyProvider;

namespace OffhostValidationTools
{
   public class CDeployerToolInvoker
   {
      private CRpcInvoker _rpcInvoker;
      private Guid _toolId;

      internal CDeployerToolInvoker (CRpcInvoker rpcInvoker, Guid toolId)
      {
         _rpcInvoker = rpcInvoker;
         _toolId = toolId;
      }

      public CInvokeOutputArg Call (string methodName, CInvokeInputArg inputArgs)
      {
         try
         {
            CInvokeInputArg rootArg = new CInvokeInputArg();
            rootArg.SetGuid("ToolId", _toolId);
            rootArg.SetString("ProcName", methodName);
            rootArg.SetChildArg("ToolRequest", inputArgs);

            CInvokeOutputArg outputArg = _rpcInvoker.Call("SendCommandOutOfProcTool", rootArg);
            return outputArg.GetChildArg("ToolResponse");
         }
         catch (Exception e)
         {
            throw e;
         }
      }

      public Guid ToolId
      {
         get {return _toolId;}
      }

      internal CRpcInvoker RpcInvoker
      {
         get {return _rpcInvoker;}
      }
   }
}
