using System.Windows.Forms;

namespace Cyleno.Backup.UI.Common
{
    /// <summary>
    /// Asks the user questions in message boxes.
    /// </summary>
    public static class Informer
    {
        public static Answer AskYesNo(string question)
        {
            DialogResult result = MessageBox.Show(question, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return result == DialogResult.Yes ? Answer.Yes : Answer.No;
        }
    }
}
