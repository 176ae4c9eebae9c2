/*
 * Gets the ListView behind a window handle, turns on owner drawing, and maps sub-items to image
 * indexes. SetSubItemImage fills the map and repaints. DrawSubItem paints the mapped cells in
 * Details view, and every other cell and view falls back to default drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cyleno.Backup.Common.UI.Controls
{
    /// <summary>
    /// Puts images from a list view's small image list into its sub-items, which a plain list view
    /// shows only in the first column. The list view draws those cells itself from then on.
    /// </summary>
    public sealed class CImageListViewHelper
    {
        private readonly ListView _listView;
        private readonly Dictionary<ListViewItem.ListViewSubItem, int> _images =
            new Dictionary<ListViewItem.ListViewSubItem, int>();

        public CImageListViewHelper(IntPtr listViewHandle)
        {
            _listView = (ListView)Control.FromHandle(listViewHandle);
            _listView.OwnerDraw = true;
            _listView.DrawColumnHeader += delegate(object sender, DrawListViewColumnHeaderEventArgs e)
            {
                e.DrawBackground();
                e.DrawText();
            };
            // Outside Details the whole item is drawn by default; in Details each cell goes to
            // DrawSubItem.
            _listView.DrawItem += delegate(object sender, DrawListViewItemEventArgs e) { e.DrawDefault = _listView.View != View.Details; };
            _listView.DrawSubItem += DrawSubItem;
        }

        public void SetSubItemImage(int item, int subItem, int image)
        {
            // Keyed by the sub-item object, so a sub-item replaced later loses its image.
            _images[_listView.Items[item].SubItems[subItem]] = image;
            _listView.Invalidate();
        }

        private void DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            int image;
            // The first column, unmapped cells, and a list view with no small image list all keep
            // default drawing.
            if (e.ColumnIndex == 0 || !_images.TryGetValue(e.SubItem, out image) || _listView.SmallImageList == null)
            {
                e.DrawDefault = true;
                return;
            }

            // Without FullRowSelect, these cells keep the window background even on a selected
            // row.
            bool selected = e.Item.Selected && _listView.FullRowSelect;
            e.Graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, e.Bounds);
            ImageList images = _listView.SmallImageList;
            // Centers the image vertically: a 20-pixel cell with 16-pixel images gives top = Top +
            // 2.
            int top = e.Bounds.Top + (e.Bounds.Height - images.ImageSize.Height) / 2;
            images.Draw(e.Graphics, e.Bounds.Left + 2, top, image);
            Rectangle textBounds = Rectangle.FromLTRB(e.Bounds.Left + images.ImageSize.Width + 4, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, _listView.Font, textBounds,
                selected ? SystemColors.HighlightText : SystemColors.WindowText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
