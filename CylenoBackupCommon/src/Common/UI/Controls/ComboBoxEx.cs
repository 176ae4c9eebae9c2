using System.Windows.Forms;

namespace Cyleno.Backup.Common.UI.Controls
{
    /// <summary>
    /// The product's combo box.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
    }
}
