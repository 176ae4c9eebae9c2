/*
 * Runs the wizard program's own entry point in this process and drives its window from a test
 * script. Run writes the inventory into a fresh temporary folder, points CYLENO_HV_INVENTORY and
 * TEMP at it, and starts two WinForms timers before calling the entry assembly, which blocks in
 * the program's message loop. The starter timer waits for the wizard form, runs the script on the
 * UI thread and closes the form. Meanwhile, the closer timer records and closes every other form.
 * Once the program returns, the environment is restored, the folder is deleted, and any script
 * failure is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Cyleno.Backup.Common.Wizard;
using OffhostValidationTools.Ui.Wizard;
using Xunit;

namespace CylenoBackup.Tests.OffhostValidationWizard
{
    /// <summary>
    /// Starts the program itself (its Main, so the report finds report.xslt beside the entry assembly) on
    /// an inventory written here, and runs a script on its wizard window: clicks its buttons and pumps
    /// its messages; message boxes it opens are read and closed (answering No).
    /// </summary>
    internal sealed class CWizardDriver
    {
        /// <summary>
        /// The N format gives 32 hex digits with no dashes, so each run gets its own folder and
        /// cannot see another run's inventory or report.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "OffhostValidationWizard-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// CloseDialogs fills this with each closed dialog's text, in the order they were closed;
        /// tests compare it against the messages they expect.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Form and Wizard stay null until the starter tick finds the visible wizard, so scripts
        /// can rely on both being set.
        /// </summary>
        public HvOffhostWizard Form;
        public WizardCtrl Wizard;

        public static void Run(string inventoryXml, Action<CWizardDriver> script)
        {
            CWizardDriver driver = new CWizardDriver();
            Directory.CreateDirectory(driver.Dir);
            File.WriteAllText(Path.Combine(driver.Dir, "inventory.xml"), inventoryXml);
            // TEMP is kept so the finally block can restore it; while redirected, anything the
            // program writes to the temp path lands in Dir and is deleted with it.
            string oldTemp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("CYLENO_HV_INVENTORY", Path.Combine(driver.Dir, "inventory.xml"));
            Environment.SetEnvironmentVariable("TEMP", driver.Dir);

            // Mono does not re-enter a busy timer, so the script and the dialog closer have one each.
            Exception failure = null;
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate { driver.CloseDialogs(); };
            Timer starter = new Timer { Interval = 100 };
            starter.Tick += delegate
            {
                HvOffhostWizard form = Application.OpenForms.OfType<HvOffhostWizard>().FirstOrDefault();
                // The form may not exist or be shown yet, so the tick returns and tries again 100
                // ms later.
                if (form == null || !form.Visible)
                    return;
                // The timer is stopped first because the script pumps messages, and a second tick
                // would otherwise start the script again.
                starter.Stop();
                driver.Form = form;
                driver.Wizard = Get<WizardCtrl>(form, "_wizard");
                try
                {
                    script(driver);
                }
                catch (Exception ex)
                {
                    // The exception is kept rather than thrown out of the Tick handler, so the
                    // form below is still closed and Run can rethrow it afterwards.
                    failure = ex;
                }
                form.Close();
            };
            closer.Start();
            starter.Start();
            try
            {
                // This blocks until the program's Main returns; both timers tick during it because
                // they were created on this thread.
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(HvOffhostWizard).Assembly.Location);
            }
            finally
            {
                closer.Dispose();
                starter.Dispose();
                Environment.SetEnvironmentVariable("CYLENO_HV_INVENTORY", null);
                Environment.SetEnvironmentVariable("TEMP", oldTemp);
                Directory.Delete(driver.Dir, true);
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public static T Get<T>(object owner, string field)
        {
            // The field is looked up on owner's runtime type, public or private, instance only,
            // and its value is cast to T; the name must match a field of that type.
            return (T)owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public WizardPage CurrentPage
        {
            // Only the page being shown has a parent, so this is the first page attached to a
            // control.
            get { return Wizard.WizardPages.First(p => p.Parent != null); }
        }

        public void Click(string buttonText)
        {
            // The search covers the wizard's whole control tree. Single needs exactly one button
            // whose text matches, including the & mnemonic.
            Button button = All(Wizard).OfType<Button>().Single(b => b.Text == buttonText);
            Assert.True(button.Enabled, buttonText + " is disabled");
            button.PerformClick();
            // The condition is never true, so this always pumps the full 200 ms, letting the page
            // change and any dialog be handled.
            Pump(() => false, 200);
        }

        /// <summary>
        /// Clicks Next until the wizard shows <paramref name="page"/> (the description page may be skipped).
        /// </summary>
        public void NextTo(string page)
        {
            // Each Click pumps before the loop checks again, so the new page's name is seen.
            while (CurrentPage.Name != page)
                Click("&Next >");
        }

        public void Pump(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // The loop ends quietly on either the condition or the timeout, so callers must assert
            // the outcome themselves.
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                // The tree is walked depth-first, each control before its children.
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        private void CloseDialogs()
        {
            // The list is copied first because closing forms changes Application.OpenForms during
            // the loop.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (dialog is HvOffhostWizard || dialog is Cyleno.Backup.Common.WaitingForm)
                    continue;
                // Message boxes that have a private msgbox_text field report that text; any other
                // form reports its caption.
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(text != null ? (string)text.GetValue(dialog) : dialog.Text);
                // No becomes the result the opener sees from its dialog call.
                dialog.DialogResult = DialogResult.No;
                dialog.Close();
            }
        }
    }
}
