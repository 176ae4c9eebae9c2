using System;
using System.Windows.Forms;

namespace Cyleno.Backup.Common.UI.Controls
{
    /// <summary>
    /// Shows the wait cursor over a control until disposed, then puts the old cursor back.
    /// </summary>
    public sealed class CWaitCursor : IDisposable
    {
        private readonly Control _control;
        private readonly Cursor _oldCursor;

        public CWaitCursor(Control control)
        {
            _control = control;
            _oldCursor = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            _control.Cursor = _oldCursor;
        }
    }
}
