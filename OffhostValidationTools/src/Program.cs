/*
 * Starts the application: sets up the default log, enables visual styles and runs the wizard form
 * until it closes, on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;
using LogHelper = OffhostValidationTools.Ui.Helpers.LogHelper;

namespace OffhostValidationTools
{
   static class Program
   {
      [STAThread]
      static void Main()
      {
         LogHelper.NewDefaultLog();
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);
         Application.Run(new OffhostValidationTools.Ui.Wizard.HvOffhostWizard());
      }
   }
}
