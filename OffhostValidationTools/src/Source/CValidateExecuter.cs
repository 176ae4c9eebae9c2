/*
 * Declares a class whose static ExecuteTest and private CheckAutomountEnable both take a
 * validation request and have empty bodies.
 */
using Cyleno.Backup.Core;
using Cyleno.Backup.ProxyProvider;
using Cyleno.Backup.Core.Components.TasksFramework;

namespace OffhostValidationTools.Source
{
   class CValidateExecuter
   {
      internal static void ExecuteTest(COffhostValidationRequest request)
      {
       }

	private void CheckAutomountEnable(COffhostValidationRequest request)
       {
	}
   }
}
