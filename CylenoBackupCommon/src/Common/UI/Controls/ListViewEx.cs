using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cyleno.Backup.Common.UI.Controls
{
    /// <summary>
    /// A list view that sorts by a column when its header is clicked, with the comparer type set for
    /// that column; each click on the same column turns the order around.
    /// </summary>
    public class ListViewEx : ListView
    {
        private readonly Dictionary<int, Type> _comparerTypes = new Dictionary<int, Type>();
        private int _sortColumn = -1;
        private bool _ascending = true;
        private int _visibleIndex = -1;

        /// <summary>
        /// <paramref name="comparerType"/> is an <see cref="IComparer"/> of list items with a
        /// (int column, bool ascending) constructor.
        /// </summary>
        public void SetColumnComparerType(int column, Type comparerType)
        {
            _comparerTypes[column] = comparerType;
        }

        /// <summary>
        /// Mono ignores this while updates are held (BeginUpdate), so the index is kept and brought
        /// into view again by <see cref="EndUpdateAndShow"/>.
        /// </summary>
        public new void EnsureVisible(int index)
        {
            _visibleIndex = index;
            base.EnsureVisible(index);
        }

        internal void EndUpdateAndShow()
        {
            EndUpdate();
            if (_visibleIndex >= 0 && _visibleIndex < Items.Count)
                base.EnsureVisible(_visibleIndex);
            _visibleIndex = -1;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            Type comparerType;
            if (!_comparerTypes.TryGetValue(e.Column, out comparerType))
                return;

            _ascending = e.Column != _sortColumn || !_ascending;
            _sortColumn = e.Column;
            ListViewItemSorter = (IComparer)Activator.CreateInstance(comparerType, e.Column, _ascending);
        }
    }
}
