using System.Drawing;
using System.Windows.Forms;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// A small dialog with a message and a moving bar, shown while the user waits for something.
    /// It can't be closed by the user; <see cref="CBackgroundFunctionRunner"/> closes it.
    /// </summary>
    public class WaitingForm : Form
    {
        private readonly Label _lblMessage = new Label();

        internal bool CanClose;

        public WaitingForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 80);
            Text = "Please wait";
            _lblMessage.SetBounds(12, 12, 296, 20);
            ProgressBar bar = new ProgressBar { Style = ProgressBarStyle.Marquee };
            bar.SetBounds(12, 42, 296, 18);
            Controls.Add(_lblMessage);
            Controls.Add(bar);
        }

        public string Message
        {
            set { _lblMessage.Text = value; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !CanClose;
            base.OnFormClosing(e);
        }
    }
}
