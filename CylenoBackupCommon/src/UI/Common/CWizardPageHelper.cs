using System;
using System.Windows.Forms;
using Cyleno.Backup.Common;
using Cyleno.Backup.Common.Wizard;

namespace Cyleno.Backup.UI.Common
{
    /// <summary>
    /// Reaches the page controls that a <see cref="WizardPage"/> hosts.
    /// </summary>
    public static class CWizardPageHelper
    {
        /// <summary>
        /// Runs a UI command; an exception is logged and shown instead of leaving the handler.
        /// </summary>
        public static void SafeCommandExecute(Action command)
        {
            try
            {
                command();
            }
            catch (Exception ex)
            {
                CCatcher.Show(ex);
            }
        }

        /// <summary>
        /// Asks the page's validating control; when it refuses, its reason is shown and false returned.
        /// A page without such a control is always valid.
        /// </summary>
        public static bool Validate(WizardPage page)
        {
            foreach (Control control in page.Controls)
            {
                IWizardPageValidator validator = control as IWizardPageValidator;
                string error;
                if (validator != null && !validator.Validate(out error))
                {
                    MessageBox.Show(page.FindForm(), error, page.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lets the page's view controls refresh themselves.
        /// </summary>
        public static void UpdateView(WizardPage page)
        {
            foreach (Control control in page.Controls)
            {
                IWizardPageView view = control as IWizardPageView;
                if (view != null)
                    view.UpdateView();
            }
        }
    }
}
