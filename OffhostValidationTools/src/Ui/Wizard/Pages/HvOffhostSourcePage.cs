/*
 * Wizard page where the user picks an offhost and the hosts to validate. Both child controls are
 * given the controller passed to Init, and Validate reads the selection back from it, blocking the
 * next step until at least one host and an offhost are chosen.
 */
using System.Windows.Forms;
using Cyleno.Backup.Core;
using Cyleno.Backup.UI.Common;

namespace OffhostValidationTools.Ui.Wizard.Pages
{
    public partial class HvOffhostSourcePage : UserControl, IWizardPageValidator
    {
        private Ui.Helpers.IHvValidateHostsController _controller;

        public HvOffhostSourcePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before Validate or CheckedItems, which dereference _controller.
        /// </summary>
        public void Init(Ui.Helpers.IHvValidateHostsController controller)
        {
            _controller = controller;
            _hvHostBrowserCtrl.Init(_controller);
            _hvOffhostCtrl.Init(_controller);
        }

        public bool Validate(out string error)
        {
            return ValidatePage(out error);
        }

        public CHost[] CheckedItems
        {
            get { return _controller.SelectedHvHosts; }
        }

        /// <summary>
        /// Checks hosts before the offhost, so with neither chosen only the host error is reported.
        /// </summary>
        bool ValidatePage(out string error)
        {
            if (_controller.SelectedHvHosts.Length == 0)
            {
                error = "[TBD] Not selected host";
                return false;
            }

            if (_controller.SelectedOffhost == null)
            {
                error = "[TBD] Not selected offhost";
                return false;
            }
            error = null;
            return true;
        }
    }
}
