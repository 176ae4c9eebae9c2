using System;
using System.Windows.Forms;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Where the user interface sends the exceptions it catches.
    /// </summary>
    public static class CCatcher
    {
        /// <summary>
        /// Logs the exception only.
        /// </summary>
        public static void Write(Exception ex)
        {
            Log.Exception(ex);
        }

        /// <summary>
        /// Logs the exception and shows its message to the user.
        /// </summary>
        public static void Show(Exception ex)
        {
            Log.Exception(ex);
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
