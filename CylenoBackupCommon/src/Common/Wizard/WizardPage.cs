using System.Windows.Forms;

namespace Cyleno.Backup.Common.Wizard
{
    /// <summary>
    /// One step of a <see cref="WizardCtrl"/>: a panel holding the step's controls, with the title and
    /// description the wizard shows in its header. The content control fills the page inside the
    /// wizard's margins, so it follows the page when the wizard is scaled to the screen's font.
    /// </summary>
    public class WizardPage : Panel
    {
        public WizardPage()
        {
            Padding = new Padding(16, 13, 12, 8);
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string HelpLink { get; set; }

        /// <summary>
        /// The help topic used when the wizard is set to advanced help.
        /// </summary>
        public string AdvancedHelpLink { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Dock = DockStyle.Fill;
        }
    }
}
