/*
 * Runs one offhost snapshot test per volume request. A snapshot is created on the host through the
 * deployed tester tool, polled until it finishes, and then imported on the offhost through its VSS
 * interface. The imported snapshot is then closed there, and the host snapshot is removed when its
 * holder is disposed. The constructor opens the offhost connection and deploys the tester, and all
 * of these are released together through one dispose list. Test writes success or failure for the
 * volume into the host result instead of throwing.
 */
using System;
using System.IO;
using System.Threading;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Components.TasksFramework;
using Cyleno.Backup.ProxyProvider;

namespace OffhostValidationTools
{
   /// <summary>
   /// Must be disposed to release the offhost connection and to stop and remove the host tester
   /// tool.
   /// </summary>
   internal class CSnapshotTester : IDisposable
   {
      CHost                  _hvHost;
      CHost                  _offhost;
      CToolTaskLog           _toolTaskLog;

      CCylenoHvIntegrator     _offhostHvIntegration;
      CCylenoHvOffhostVss     _offhostVss;
      CylenoOffhostTester     _onhostTester;
      CDisposableList        _disposeList;

      internal CSnapshotTester(CHost hvHost, CHost offhost, CToolTaskLog toolTaskLog)
      {
         ToolLog.Message("[{0}] Initializing snapshot tester.", hvHost.Name);

         _hvHost       = hvHost;
         _offhost      = offhost;
         _toolTaskLog  = toolTaskLog;
         _disposeList  = new CDisposableList();

         CHvDbHost dbOffhost = new CHvDbHost(_offhost.Info);

         // The proxy connection is registered before the host tester is created, so if tester
         // setup throws the connection is released with the dispose list.
         _offhostHvIntegration = CCylenoHvIntegrator.Connect(_offhost.Name, _offhost.GetConnPoints(), dbOffhost.HvIntegrationOptions.MgmtPort, dbOffhost.GetConnectionCredentials());
         _disposeList.Add(_offhostHvIntegration);

         try
         {
            _offhostVss = _offhostHvIntegration.CreateOffhostVss();

            _onhostTester = new CylenoOffhostTester(_hvHost);
            _disposeList.Add(_onhostTester);
         }
         catch
         {
            _disposeList.Dispose();
            throw;
         }
      }

      public void Dispose()
      {
         _disposeList.Dispose();
      }

      /// <summary>
      /// Never throws; any failure in creating or importing the snapshot becomes a failed status
      /// for that volume, using the exception message.
      /// </summary>
      internal void Test( CVolumeSnapshotRequest snapshotRequest, CHostValidationXmlResult hostResult)
      {
         try
         {
            // The host snapshot must still exist while it is imported on the offhost, and the
            // using block removes it afterwards whether the import succeeded or not.
            using (COnHostSnapshotHolder snapshotHolder = CreateSnapshot(snapshotRequest))
            {
               ImportSnapshot(snapshotHolder.SnapshotResult, snapshotRequest.VolumeMountPoint);
            }
            // Reached only after the holder's disposal, which logs removal errors instead of
            // throwing, so a failed removal does not change the result.
            hostResult.SetVolumeSucceeded(snapshotRequest.VolumeMountPoint, "[TBD] Test was completed");
         }
         catch (Exception ex)
         {
            hostResult.SetVolumeFailed(snapshotRequest.VolumeMountPoint,  "{0}", ex.Message);
            Log.Exception(ex);
         }
      }

      COnHostSnapshotHolder CreateSnapshot(CVolumeSnapshotRequest snapshotRequest)
      {
         ToolLog.Message("[{0}] Creating snapshot volume '{1}'. Provider id: '{2}'.", _hvHost.Name, snapshotRequest.VolumeMountPoint, snapshotRequest.ProviderId.ToString());
         using (CTaskLogTrace tlog = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Creating snapshot volume '{1}'.(Provider Id: '{2}').", _hvHost.Name, snapshotRequest.VolumeMountPoint, snapshotRequest.ProviderId.ToString()))
         {
            Guid snapshotId = Guid.Empty;
            try
            {
               snapshotId = _onhostTester.BeginSnapshot(snapshotRequest.VolumeMountPoint, snapshotRequest.ProviderId);
               // Checks every 5 seconds and leaves only on SUCCEEDED, or by throwing on FAILED;
               // any other state keeps the loop waiting.
               while (true)
               {
                  CSnapshotStateInfo  snapInfo = _onhostTester.GetSnapshotState(snapshotId);
                  if (snapInfo.State == CSnapshotStateInfo.EState.FAILED)
                     throw ExceptionFactory.Create(snapInfo.ErrMsg);

                  if (snapInfo.State == CSnapshotStateInfo.EState.SUCCEEDED)
                     break;
                  Thread.Sleep(5 * 1000);
               }

               CSnapshotResultInfo resInfo = _onhostTester.GetSnapshotResult(snapshotId);
               tlog.Ok();
               return new COnHostSnapshotHolder(snapshotId, resInfo, _onhostTester);
            }
            catch (Exception ex)
            {
               tlog.Fail(ex);
               // A snapshot that was begun is removed here, as its holder was never made.
               if (snapshotId != Guid.Empty)
                  new COnHostSnapshotHolder(snapshotId, null, _onhostTester).Dispose();
               throw;
            }
         }
      }
      
      void ImportSnapshot(CSnapshotResultInfo srcSnapshot, String volumeMountPoint)
      {
         ToolLog.Message("[{0}] Importing snapshot on target offhost '{1}'.", _hvHost.Name, _offhost.Name);
         using (CTaskLogTrace tlog = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Importing snapshot volume '{1}'.", _hvHost.Name, volumeMountPoint))
         {
            try
            {
               // The backup document and snapshot set XML produced on the host are what the
               // offhost needs to import that snapshot.
               CCylenoHvAsyncOp asyncOp = _offhostVss.BeginSnapshotImportEx(srcSnapshot.BackupDoc, srcSnapshot.SetXml, "OffhostValidationTool");
               while (!asyncOp.IsCompleted)
               {
                  asyncOp.Refresh();
                  // Refresh updates the operation's state before each check of IsCompleted, with a
                  // 5-second wait between checks.
                  Thread.Sleep(5 * 1000);
               }

               if (!asyncOp.IsSucceeded)
                  throw ExceptionFactory.Create(asyncOp.ErrDescription);

               tlog.Ok();
               ToolLog.Message("[{0}] OffHost snapshot successfully imported.", _hvHost.Name);

               // After a successful import, the snapshot created by this operation is looked up by
               // operation id and closed on the offhost.
               Guid snapshotId = _offhostVss.GetSnapshotIDByOperationID(asyncOp.OperationID);
               _offhostVss.CloseSnapshot(snapshotId);
               ToolLog.Message("[{0}] OffHost snapshot was closed.", _hvHost.Name);
            }
            catch (Exception ex)
            {
               tlog.Fail(ex);
               throw;
            }
         }
      }
   }

   /// <summary>
   /// Owns one host snapshot: Dispose asks the tester to remove it and only logs a failure, so it
   /// is safe to call from using blocks and catch handlers.
   /// </summary>
   class COnHostSnapshotHolder : IDisposable
   {
      Guid             _snapshotId;
      CSnapshotResultInfo _resultInfo;
      CylenoOffhostTester  _hostTester;
      internal COnHostSnapshotHolder(Guid snapshotId, CSnapshotResultInfo resultInfo, CylenoOffhostTester hostTester)
      {
         _snapshotId = snapshotId;
         _resultInfo = resultInfo;
         _hostTester = hostTester;
      }

      public void Dispose()
      {
         try
         {
            ToolLog.Message("Removing snapshot '{0}'.", _snapshotId.ToString());
            _hostTester.RemoveSnapshot(_snapshotId);
         }
         catch (Exception ex)
         {
            ToolLog.Exception(ex, "Failed to remove snapshot '{0}'", _snapshotId.ToString());
         }
      }

      /// <summary>
      /// Is null for a holder created only to remove a snapshot after a failure.
      /// </summary>
      internal CSnapshotResultInfo SnapshotResult { get { return _resultInfo; }  }
   }
}
