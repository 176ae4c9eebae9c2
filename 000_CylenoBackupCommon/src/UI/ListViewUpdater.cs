using System;
using System.Windows.Forms;

namespace Cyleno.Backup.UI
{
    /// <summary>
    /// Holds a list view's redrawing from construction to disposal, for a batch of changes.
    /// </summary>
    public sealed class ListViewUpdater : IDisposable
    {
        private readonly ListView _listView;

        public ListViewUpdater(ListView listView)
        {
            _listView = listView;
            _listView.BeginUpdate();
        }

        public void Dispose()
        {
            _listView.EndUpdate();
        }
    }
}
