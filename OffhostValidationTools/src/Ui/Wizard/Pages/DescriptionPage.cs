using System;
using System.Windows.Forms;

using OffhostValidationTools.Properties;
using Cyleno.Backup.UI.Common;

namespace OffhostValidationTools.Ui.Wizard.Pages
{
    /// <summary>
    /// Represents validator page.
    /// </summary>
    public partial class DescriptionPage : UserControl, IWizardPageValidator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DescriptionPage"/> class.
        /// </summary>
        public DescriptionPage()
        {
            InitializeComponent();
            _chbSkipNext.Checked = false;
        }

        #region -= IWizardPageValidator implementations =-

        public bool Validate(out string error)
        {
            // This page has nothing to check, so moving on from it is never blocked here.
            error = null;
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether this page is not to be shown again (the skip box is ticked).
        /// </summary>
        public bool Checked
        {
            get
            {
                return _chbSkipNext.Checked;
            }
        }

        #endregion

        #region -= Private methods =-

        /// <summary>
        /// Saves the settings.
        /// </summary>
        private void SaveSettings()
        {
            // The setting stores visibility, the inverse of the checkbox. It is saved on every
            // toggle, so the choice is kept even if the wizard is then cancelled.
            Settings.Default.IsVisibleOnePage = !_chbSkipNext.Checked;
            Settings.Default.Save();
        }

        #endregion

        #region -= Handlers =-

        /// <summary>
        /// Checked the skip next.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ChbSkipNextCheckedChanged(object sender, EventArgs e)
        {
            SaveSettings();
        }

        #endregion
    }
}
