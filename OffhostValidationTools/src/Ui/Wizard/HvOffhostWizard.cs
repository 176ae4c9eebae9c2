/*
 * Hosts the offhost validation wizard form and routes the wizard control's page events through
 * validation and blocking rules. The constructor builds the controls and creates one
 * CHvValidateWizardController shared by the source, details and summary pages. It may also drop
 * the description page according to a saved setting. Entering the details page blocks navigation
 * and makes closing need confirmation until the details page raises TaskComplete. On closing, the
 * details page's job is stopped unless the user declines the close prompt.
 */
#region Using directives
using System;
using System.Windows.Forms;

using OffhostValidationTools.Properties;
using OffhostValidationTools.Ui.Helpers;
using OffhostValidationTools.Ui.Wizard.Pages;
using Cyleno.Backup.Common;
using Cyleno.Backup.Common.Wizard;
using Cyleno.Backup.Core;
using Cyleno.Backup.UI.Common;

#endregion

namespace OffhostValidationTools.Ui.Wizard
{
    /// <summary>
    /// Offhost wizard.
    /// </summary>
    public partial class HvOffhostWizard : Form
    {
        #region -= Fields =-

        /// <summary>
        /// True while closing needs no confirmation; Update sets it false on entering the details
        /// page, and HvDetailsPageTaskComplete sets it back to true.
        /// </summary>
        private bool _closeImmediately = true;
        private readonly CHvValidateWizardController _controller;

        #endregion

        #region -= Constructors =-

        /// <summary>
        /// Initializes a new instance of the <see cref="HvOffhostWizard"/> class.
        /// </summary>
        public HvOffhostWizard()
        {
            InitializeComponent();

            _controller = new CHvValidateWizardController();

            InitWizard();

            if (!DesignMode)
            {
                CWizardPageHelper.SafeCommandExecute(InitPages);
            }
        }

        #endregion

        #region -= Private methods =-               

        private void InitPages()
        {
            SetOnePage();

            _hvOffhostServer.Init(_controller);

            _hvDetailsPage.Init(_controller);
            _hvSummaryPage.Init(_controller);
            _hvDetailsPage.TaskComplete += HvDetailsPageTaskComplete;
        }                    

        private void SetOnePage()
        {
            try
            {
                bool isVisiblePage = Settings.Default.IsVisibleOnePage;
                if (!isVisiblePage)
                {
                    // Index 0 is the description page in the designer's page order, so this
                    // removal relies on it still being first; it runs before any page is
                    // initialised.
                    _wizard.WizardPages.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                CCatcher.Write(ex);
            }
        }

        private void HvDetailsPageTaskComplete(object sender, EventArgs e)
        {
            // Lifts the block that Update set when the details page was entered, letting the user
            // move on.
            _wizard.UnblockOnCurrentPage();
            _closeImmediately = true;
        }

        private void InitWizard()
        {
            _wizard.UseAdvancedHelp = !SBackupOptions.IsFullMode;
            _wizard.Init();
            _wizard.ChangePassType(WizardCtrl.EPassType.Ok);
        }

        private void WizardAfterSwitchPages(object sender, WizardCtrl.AfterSwitchPagesEventArgs e)
        {
            try
            {
                Update(e.OldIndex, e.NewIndex);
            }
            catch (Exception ex)
            {
                CCatcher.Show(ex);
            }
        }

        private void WizardBeforeSwitchPages(object sender, WizardCtrl.BeforeSwitchPagesEventArgs e)
        {
            try
            {
                // Validation runs on forward moves and on any move away from the details page,
                // including backward ones; other backward moves skip it.
                if (e.NewIndex > e.OldIndex || _wizard.WizardPages[e.OldIndex] == _wPageDetails)
                {
                    e.Cancel = !Validate(e.OldIndex);
                }
            }
            catch (Exception ex)
            {
                CCatcher.Show(ex);
                // An exception during validation cancels the switch, so the wizard stays on the
                // current page.
                e.Cancel = true;
            }
        }
                                                                                        
        private bool Validate(int oldPageIndex)
        {
            WizardPage oldPage = _wizard.WizardPages[oldPageIndex];
            return CWizardPageHelper.Validate(oldPage);
        }

        private void Update(int oldIndex, int newIndex)
        {
            WizardPage newPage = _wizard.WizardPages[newIndex];

            // Backward moves change neither the blocking nor the close flag, and they do not
            // refresh the view.
            if (oldIndex < newIndex)
            {
                if (newPage == _wPageDetails)
                {
                    _closeImmediately = false;
                    _wizard.BlockOnCurrentPage();
                }
                else if (newPage == _wPageSummary)
                {
                    _wizard.BlockOnCurrentPage(true);
                }

                UpdateView(newPage);                
            }
        }

        private static void UpdateView(WizardPage newPage)
        {
            CWizardPageHelper.UpdateView(newPage);
        }
        
        private void HvOffhostWizardFormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {

                // Closing goes ahead at once when _closeImmediately is true; otherwise the yes/no
                // prompt decides, and a No cancels the close.
                e.Cancel = !_closeImmediately && !ResolveClosing();

                if (!e.Cancel)
                {
                    // StopJob is called on every close that goes ahead, including closes after the
                    // task has finished.
                    _hvDetailsPage.StopJob();
                }
            }
            catch (Exception ex)
            {
                CCatcher.Show(ex);
            }
        }

        #endregion

        #region -= Static methods =-

        /// <summary>
        /// Resolves the closing.
        /// </summary>
        /// <returns></returns>
        public static bool ResolveClosing()
        {
            return Informer.AskYesNo(TextMessages.CloseWizardQuestion) == Answer.Yes;
        }

        #endregion

        #region -= Handlers =-

        // Handlers
        private void WizardFinish(object sender, EventArgs e)
        {
            Close();
        }
                     
        private void WizardCancel(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
