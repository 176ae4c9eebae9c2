using System;
using System.Collections.Generic;
using System.Text;
using Cyleno.Backup.Core;
using Cyleno.Backup.Common;
using Cyleno.Backup.ProxyProvider;

namespace OffhostValidationTools
{
   /// <summary>
   /// Every snapshot call is forwarded over RPC to the running tester tool through _invoker.
   /// </summary>
   public class CylenoOffhostTester  : IDisposable
   {
   #region Constants

      const string CylenoOffhostTesterTool_NAME = @"CylenoOffhostTester";
      const string CylenoOffhostTesterTool_EXE  = @"CylenoOffhostTester.exe";

   #endregion

   #region Data fields

      /// <summary>
      /// _hvHost and _proxyDeployer stay null when built from an existing invoker, which is why the
      /// log calls use ?. on _hvHost.
      /// </summary>
      CHost                _hvHost;
      CProxyDeployer       _proxyDeployer;
      CDeployerToolCommander _toolCmd;
      CDeployerToolInvoker _invoker;
      CDisposableList      _listDispose;

   #endregion

      /// <summary>
      /// Wraps an already started tool. This path leaves the host and deployer unset, so Dispose
      /// stops the tool but deletes no executable.
      /// </summary>
      public CylenoOffhostTester( CDeployerToolInvoker invoker )
      {
         _invoker   = invoker;
         _toolCmd     = new CDeployerToolCommander(invoker.RpcInvoker);
         _listDispose = new CDisposableList();
      }

      /// <summary>
      /// Connects a deployer to the host, uploads the tester executable, and starts it so the
      /// snapshot calls below can reach it.
      /// </summary>
      public CylenoOffhostTester(CHost host)
      {
         _hvHost        = host;
         _listDispose   = new CDisposableList();

         // The deployer is registered for disposal before installation, so it is released by
         // Dispose after the tool is removed, or here if installation fails.
         _proxyDeployer = CProxyDeployer.Connect(_hvHost);
         _listDispose. Add( _proxyDeployer );

         try
         {
            InstallOffhostTester();
         }
         catch
         {
            _listDispose.Dispose();
            throw;
         }
      }

      /// <summary>
      /// The tool is stopped first, and the list is disposed in finally so the deployer is released
      /// even if stopping or deleting fails.
      /// </summary>
      public void Dispose()
      {
         try
         {
            UnInstallOffhostTester();
         }
         finally
         {
            _listDispose.Dispose();
         }
      }

      /// <summary>
      /// Starts snapshot creation and returns its id at once; completion is tracked through
      /// GetSnapshotState with that id.
      /// </summary>
      public Guid BeginSnapshot(string volumeMountPoint, Guid providerId)
      {
         Log.Message("[{0}] Starting snapshot creation, volume '{1}', provider: '{2}'.", _hvHost?.Name, volumeMountPoint, providerId.ToString());
         
         CInvokeInputArg arg = new CInvokeInputArg();
         arg.SetString("VolumeMountPoint", volumeMountPoint);
         arg.SetGuid("ProviderId", providerId);

         CInvokeOutputArg resultArg = _invoker.Call("BeginSnapshot", arg);
         return resultArg.GetGuid("SnapshotId");
      }

      public CSnapshotStateInfo GetSnapshotState(Guid snapshotId)
      {
         CInvokeInputArg arg = new CInvokeInputArg();
         arg.SetGuid("SnapshotId", snapshotId);

         CInvokeOutputArg resultArg = _invoker.Call("GetSnapshotState", arg);
         // The tool sends the state as an integer that is cast straight to EState, so its
         // numbering must match the enum.
         CSnapshotStateInfo.EState state  = (CSnapshotStateInfo.EState) resultArg.GetInt32("SnapshotState");
         String  errMsg = resultArg.GetString("ErrMsg");
         return new CSnapshotStateInfo(state, errMsg);
      }

      public CSnapshotResultInfo GetSnapshotResult(Guid snapshotId)
      {
         CInvokeInputArg arg = new CInvokeInputArg();
         arg.SetGuid("SnapshotId", snapshotId);

         CInvokeOutputArg resultArg = _invoker.Call("GetSnapshotResult", arg);
         string backupDoc = resultArg.GetString("BackupDoc");
         string setXml    = resultArg.GetString("SnapshotSetXml");

         // The constructor takes the set XML first and the backup document second.
         return new CSnapshotResultInfo(setXml, backupDoc);
      }

      public void RemoveSnapshot(Guid snapshotId)
      {
         Log.Message("[{0}] Removing snapshot '{1}'.", _hvHost?.Name, snapshotId.ToString());
         CInvokeInputArg arg = new CInvokeInputArg();
         arg.SetGuid("SnapshotId", snapshotId);

         _invoker.Call("RemoveSnapshot", arg);
      }

      private  void InstallOffhostTester()
      {
         Log.Message("[{0}] Initializing '{1}' tool.", _hvHost.Name, CylenoOffhostTesterTool_NAME);

         // Upload returns the remote path of the copied executable, which StartTool then launches.
         String             remExePath = CDeployerToolHelper.Upload(_proxyDeployer.DeployerService, CylenoOffhostTesterTool_NAME, CylenoOffhostTesterTool_EXE);
         CHvDbHost          dbHost     = new CHvDbHost(_hvHost.Info);
         // The tool is controlled through a separate RPC connection to the host on the port given
         // here, using the host's stored credentials.
         CRpcInvoker        rpcInvoker = CRpcInvoker.Connect(_hvHost.Name, _hvHost.GetConnPoints(),  dbHost.GetConnectionCredentials(), 6160);
         _toolCmd                      = new CDeployerToolCommander(rpcInvoker);
         _invoker                      = _toolCmd.StartTool(CylenoOffhostTesterTool_NAME, remExePath);
      }

      private  void UnInstallOffhostTester()
      {
         Log.Message("[{0}] Removing '{1}' tool.", _hvHost?.Name, CylenoOffhostTesterTool_NAME );

         // Waits up to 60000 ms, that is 60 seconds, for the tool to stop.
         _toolCmd.StopTool( _invoker.ToolId, 60000 );
         // The executable is deleted only when this instance deployed it; a wrapped invoker has no
         // deployer.
         if (_proxyDeployer != null)
            CDeployerToolHelper.Remove(_proxyDeployer.DeployerService, CylenoOffhostTesterTool_EXE);
      }
   }

   /// <summary>
   /// Carries the two strings from GetSnapshotResult that the offhost import needs.
   /// </summary>
   public class CSnapshotResultInfo
   {
      String _setXml;
      String _backupDoc;
      public CSnapshotResultInfo(String setXml, String backupDoc)
      {
         _setXml    = setXml;
         _backupDoc = backupDoc;
      }

      public String SetXml     { get { return _setXml; } }
      public String BackupDoc  { get { return _backupDoc; } }
   }
}
