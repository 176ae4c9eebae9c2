/*
 * Copies a tool executable to a remote machine and starts, stops and deletes it there.
 * CDeployerToolHelper finds the executable in the folder of the running assembly. It maps that
 * file to a path in the remote upload directory and uploads or deletes it through a file
 * commander. CDeployerToolCommander then starts that remote path as an out-of-process tool over
 * RPC and returns an invoker bound to the new tool id. Stopping a tool sends that id back through
 * the same RPC invoker.
 */
using System;
using System.Reflection;
using System.IO;
using Cyleno.Backup.Common;
using Cyleno.Backup.ProxyProvider;

namespace OffhostValidationTools
{
   class CDeployerToolHelper
   {
      /// <summary>
      /// Copies the executable that sits beside the running assembly into the remote upload
      /// directory and returns the remote path, which is the value StartTool expects as trgExePath.
      /// </summary>
      public static String Upload(CDeployerService deployer, string toolName, string toolExeName)
      {
         string localExePath = PathEx.CombineEx(GetLocalDir(), toolExeName);
         CFileCommander fileCommander = deployer.CreateFileCommander();
         string remotePath = GetRemotePath(fileCommander, localExePath);
         fileCommander.UploadFile(localExePath, remotePath);
         return remotePath;
      }

      /// <summary>
      /// Builds the remote path the same way Upload does, so it deletes the uploaded copy only when
      /// given the same executable name.
      /// </summary>
      public static void Remove(CDeployerService deployer, string toolExeName)
      {
         string localExePath = PathEx.CombineEx(GetLocalDir(), toolExeName);
         CFileCommander fileCommander = deployer.CreateFileCommander();
         string remotePath = GetRemotePath(fileCommander, localExePath);
         fileCommander.DeleteFile(remotePath);
      }
      
      /// <summary>
      /// Returns path to file on remote machine by his local file name
      /// </summary>
      /// <param name="localPath">Local path</param>
      /// <returns>Path to file on remote machine</returns>
      private static string GetRemotePath(CFileCommander fileCmd, string localPath)
      {
         string remoteUploadDir = fileCmd.GetUploadDir();
         // Only the file-name part of the local path is kept, so the remote file lands directly in
         // the upload directory whatever folder it came from locally.
         string localFileName = PathEx.GetBaseFileName(localPath);
         return PathEx.CombineEx(remoteUploadDir, localFileName);
      }

      private static String GetLocalDir()
      {
         Assembly currentAssembly = Assembly.GetExecutingAssembly();
         // Tool executables are looked up in the folder of the assembly running this code, not in
         // the current working directory.
         return Path.GetDirectoryName(currentAssembly.Location);
      }
   }

   public class CDeployerToolCommander
   {
      CRpcInvoker _rpcInvoker;

      public CDeployerToolCommander(CRpcInvoker rpcInvoker)
      {
         _rpcInvoker = rpcInvoker;
      }

      public CDeployerToolInvoker StartTool( string toolName, string trgExePath )
      {
         try
         {
            Log.Message("Starting '{0}' tool from module '{1}'.", toolName, trgExePath );
            CInvokeInputArg arg = new CInvokeInputArg();
            arg.SetString("ToolName", toolName);
            arg.SetString("ExePath",  trgExePath);
            // The log name is the remote executable path with ".log" appended, so a tool at
            // "<upload dir>\Tool.exe" logs to "<upload dir>\Tool.exe.log".
            arg.SetString("LogName",  trgExePath + ".log");

            // The ToolId returned here identifies this running instance; the invoker keeps it so
            // StopTool can later be called with it.
            CInvokeOutputArg resultArg = _rpcInvoker.Call("StartOutOfProcTool", arg);
            Guid toolId = resultArg.GetGuid("ToolId");
            Log.Message("Tool '{0}' has been started successfully. Instance id: '{1}'", toolName, toolId.ToString());
            return new CDeployerToolInvoker(_rpcInvoker, toolId);
         }
         catch (Exception ex)
         {
            // Any failure, including a failed RPC call or a missing ToolId in the reply, comes out
            // as one exception naming the tool.
            throw ExceptionFactory.Create(ex, "Failed to start '{0}' external tool.", toolName);
         }
      }

      public Boolean StopTool(Guid toolId, int timeout)
      {
         try
         {
            Log.Message("Stopping external tool id '{0}'.", toolId.ToString());

            CInvokeInputArg arg = new CInvokeInputArg();
            arg.SetGuid("ToolId", toolId);
            arg.SetInt32("StopTimeout", timeout);

            CInvokeOutputArg invokeOutArg = _rpcInvoker.Call("StopOutOfProcTool", arg);
            // True means the tool did not stop within the given timeout.
            return invokeOutArg.GetBool("IsTimeoutExpired");
         }
         catch (Exception ex)
         {
            // Failures are rethrown as one exception that names the tool id.
            throw ExceptionFactory.Create(ex, "Failed to stop external tool id: '{0}'.", toolId.ToString());
         }
      }
   };
}
