/*
 * Turns each host validation request into a submission, in request order, and hands them all to a
 * thread pool that starts the job.
 */
using System.Collections.Generic;
using Cyleno.Backup.Common;

namespace OffhostValidationTools
{
   class CValidateExecuter
   {
      internal static CHvHostValidateSubmission[] CreateSubmisions( CHvHostValidationRequest[] hosts )
      {
         List<CHvHostValidateSubmission> result = new List<CHvHostValidateSubmission>();
         foreach ( CHvHostValidationRequest request in hosts)
            result.Add( new CHvHostValidateSubmission( request ) );
         return result.ToArray();
      }

      internal static void Execute( CHvHostValidateSubmission[] submissions )
      {
         CThreadPoolEx workingThreads = CThreadPoolEx.Create( submissions );
         workingThreads.StartJob();
      }
   }
}
