/*
 * Runs the full validation for one Hv host against an offhost and records the outcome in that
 * host's result node. ValidateSafe is the entry point: it logs the start, runs ValidateImpl, and
 * turns any exception into a failed task log entry, a warning and an error on the host result
 * instead of letting it escape. ValidateImpl loads the host context, asks the volume checker for
 * snapshot requests, and runs each request through one snapshot tester.
 */
using System;
using Cyleno.Backup.Core;
using Cyleno.Backup.Common;

namespace OffhostValidationTools
{
   internal class CHvHostValidator
   {
      private CHost _offhost;
      private CHost _hvHost;
      private CToolTaskLog _toolTaskLog;
      private CHostValidationXmlResult _hostResult;

      private CHvHostValidator(CHost offhost, CHost hvHost, CToolTaskLog toolTaskLog, CHostValidationXmlResult hostResult)
      {
         _offhost = offhost;
         _hvHost = hvHost;
         _toolTaskLog = toolTaskLog;
         _hostResult = hostResult;
      }

      private void ValidateImpl ()
      {
         CHvHostValidationCtx context = CHvHostValidationCtxLoader.LoadCtx(_hvHost, _toolTaskLog, _hostResult);
         CHvHostVolumeChecker volumesChecker = new CHvHostVolumeChecker(context, _hvHost.Name, _toolTaskLog);
         CVolumeSnapshotRequest[] validationRequests = volumesChecker.GetSnapshotRequests(_hostResult);

         // One tester serves every request for this host and is disposed after the last one, or
         // when a test throws, which also skips the remaining requests.
         using (CSnapshotTester snapshotTester = new CSnapshotTester(_hvHost, _offhost, _toolTaskLog))
         {
            foreach (CVolumeSnapshotRequest request in validationRequests)
            {
               snapshotTester.Test(request, _hostResult);
            }
         }
      }

      public static void ValidateSafe (CHost offhost, CHost hvHost, CToolTaskLog toolTaskLog, CHostValidationXmlResult hostResult)
      {
         try
         {
            ToolLog.Message("------------------------------------------------------------------");
            ToolLog.Message("[{0}] Start processing host.", hvHost.Name);
            toolTaskLog.AddSucceeded("[TBD][{0}] Start processing host.", hvHost.Name);
            CHvHostValidator validator = new CHvHostValidator(offhost, hvHost, toolTaskLog, hostResult);
            validator.ValidateImpl();
            toolTaskLog.AddSucceeded("[TBD][{0}] Finished processing host.", hvHost.Name);
         }
         catch (Exception e)
         {
            ToolLog.Exception(e, "[{0}] Failed to process host.", hvHost.Name);
            toolTaskLog.AddFailed(e);
            toolTaskLog.AddWarning("[TBD][{0}] Processing finished with errors.", hvHost.Name);
            hostResult.AddError("{0}", e.Message);
         }
      }
   }
}
