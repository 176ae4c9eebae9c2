using System.Windows.Forms;

namespace Cyleno.Backup.Common.Wizard
{
    /// <summary>
    /// One step of a <see cref="WizardCtrl"/>: a panel holding the step's controls, with the title and
    /// description the wizard shows in its header.
    /// </summary>
    public class WizardPage : Panel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string HelpLink { get; set; }

        /// <summary>
        /// The help topic used when the wizard is set to advanced help.
        /// </summary>
        public string AdvancedHelpLink { get; set; }
    }
}
