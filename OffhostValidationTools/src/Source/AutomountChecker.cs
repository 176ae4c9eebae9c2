/*
 * Declares a class whose one private method takes a host and has an empty body.
 */
using Cyleno.Backup.Core;
using Cyleno.Backup.ProxyProvider;
using Cyleno.Backup.Core.Components.TasksFramework;
using Microsoft.Win32;
using Cyleno.Backup.Common;
using Cyleno.Backup.Interaction.Management;
using OffhostValidationTools.Properties;

namespace OffhostValidationTools.Source
{
   class AutomountChecker
   {
      private void CheckAutomountEnable(CHost host)
      {
      }
   }
}
