/*
 * Shows a list view cell's full text in a tooltip when the mouse is over a cell whose text is
 * wider than its column. ShowIfNeeded hit-tests the current mouse position and compares the cell
 * under it with the requested column. It hides any earlier tooltip and shows a new one only when
 * ShowRequired finds the text too wide. Each member that touches the list view first checks
 * InvokeRequired and re-calls itself through Invoke, so these calls may come from any thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Cyleno.Backup.Common;

namespace OffhostValidationTools.Ui.Helpers
{
    internal class CListViewToolTip
    {
        #region -= Fields =-

        // Fields
        private readonly ListView _listView;

        private readonly ToolTip _toolTip = new ToolTip();

        #endregion

        #region -= Constructors =-

        // Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CListViewToolTip"/> class.
        /// </summary>
        public CListViewToolTip(ListView listView)
        {
            _listView = listView;
        }

        #endregion

        #region -= Public methods =-

        /// <summary>
        /// Shows the tool tip in the case when text width is biggest browser column width.
        /// </summary>
        /// <param name="indexColumn">Index column [0..n].</param>
        public void ShowIfNeeded(int indexColumn)
        {
            try
            {
                // Nothing happens for an empty list or for a column index outside the first item's
                // subitems, which keeps the SubItems indexing below in range; the bound comes from
                // the first item only.
                if (_listView.Items.Count == 0 || indexColumn < 0 || indexColumn >= _listView.Items[0].SubItems.Count)
                {
                    return;
                }

                var itemInfo = GetListViewItem();
                var lvItemInfo = itemInfo.LvItemInfo;
                var point = itemInfo.Point;

                // Acts only when the hit subitem is the one at indexColumn; a hit on another
                // column of the same row leaves any shown tooltip as it is.
                if (lvItemInfo.Item != null && lvItemInfo.Item.SubItems[indexColumn] == lvItemInfo.SubItem)
                {
                    HideToolTip();

                    if (ShowRequired(indexColumn, lvItemInfo.SubItem))
                    {
                        ShowToolTip(lvItemInfo.Item.SubItems[indexColumn].Text, point, 4000);
                    }
                }

                // Moving the mouse off all items hides the tooltip.
                if (lvItemInfo.Item == null)
                {
                    HideToolTip();
                }
            }
            catch (Exception ex)
            {
                // Failures go to CCatcher.Write and are not rethrown, so a hover call does not
                // raise to its caller.
                CCatcher.Write(ex);
            }
        }

        /// <summary>
        /// Shows the tool tip in all cases.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="point">The point.</param>
        /// <param name="duration">The duration.</param>
        private void ShowToolTip(string text, Point point, int duration)
        {
            if (_listView.InvokeRequired)
            {
                ShowToolTipDelegate del = ShowToolTip;
                _listView.Invoke(del, text, point, duration);
            }
            else
            {
                // The tooltip is placed 10 pixels right of the client-space mouse point and
                // disappears after the duration, which is 4000 ms when called from ShowIfNeeded.
                _toolTip.Show(text, _listView, point.X + 10, point.Y, duration);
            }
        }

        /// <summary>
        /// Hides the tool tip.
        /// </summary>
        public void HideToolTip()
        {
            if (_listView.InvokeRequired)
            {
                HideToolTipDelegate del = HideToolTip;
                _listView.Invoke(del);
            }
            else
            {
                _toolTip.Hide(_listView);
            }
        }

        #endregion

        #region -= Private methods =-

        private bool ShowRequired(int index, ListViewItem.ListViewSubItem subItem)
        {
            ColumnHeader column = _listView.Columns[index];
            Size textSize = TextRenderer.MeasureText(subItem.Text, subItem.Font);

            // The 25 pixel margin shows the tooltip even for text slightly narrower than the
            // column: with a width of 100, text measuring 80 gives 105 and shows, while text
            // measuring 70 gives 95 and does not.
            return column.Width < textSize.Width + 25;
        }

        // Private methods
        private CItemInfo GetListViewItem()
        {
            if (_listView.InvokeRequired)
            {
                GetItemInfoDelegate del = GetListViewItem;
                // On a non-UI thread the hit test runs through Invoke on the list view's thread,
                // and its CItemInfo comes back as the Invoke result.
                return (CItemInfo)_listView.Invoke(del);
            }

            var pt = Control.MousePosition;
            pt = new Point(pt.X, Control.MousePosition.Y);
            // Screen coordinates from Control.MousePosition become list view client coordinates,
            // which both HitTest and the tooltip position use.
            pt = _listView.PointToClient(pt);

            var info = _listView.HitTest(pt);

            return new CItemInfo(info, pt);
        }

        #endregion

        #region -= Types =-

        // Types
        private class CItemInfo
        {
            #region -= Fields =-

            // Fields
            private readonly ListViewHitTestInfo _lvItemInfo;

            private readonly Point _point;

            #endregion

            #region -= Properties =-

            // Properties
            public ListViewHitTestInfo LvItemInfo
            {
                get
                {
                    return _lvItemInfo;
                }
            }

            public Point Point
            {
                get
                {
                    return _point;
                }
            }              

            #endregion

            #region -= Constructors =-

            // Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="CItemInfo"/> class.
            /// </summary>
            public CItemInfo(ListViewHitTestInfo lvItemInfo, Point pt)
            {
                _lvItemInfo = lvItemInfo;
                _point = pt;
            }

            #endregion
        }

        // Delegates
        private delegate void ShowToolTipDelegate(string text, Point point, int duration);

        private delegate void HideToolTipDelegate();

        private delegate CItemInfo GetItemInfoDelegate();

        #endregion
    }
}
