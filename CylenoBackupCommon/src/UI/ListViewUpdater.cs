using System;
using System.Windows.Forms;
using Cyleno.Backup.Common.UI.Controls;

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
            ListViewEx listViewEx = _listView as ListViewEx;
            if (listViewEx != null)
                listViewEx.EndUpdateAndShow();
            else
                _listView.EndUpdate();
        }
    }
}
