/*
 * Builds two image lists once, on first use of Instance: a 16-pixel and a 32-pixel list, each with
 * Count images drawn by the same routine. Every index from 0 to Count - 1 gets an image, so an
 * index means the same picture in both lists. Draw lays out every picture on a 16-unit grid and
 * scales the unit to the bitmap size. Indexes without a case in Draw are left blank. GetImageIndex
 * returns Host for every item, whatever list size is asked for.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Cyleno.Backup.Core.Infrastructure;

namespace Cyleno.Backup.UI
{
    /// <summary>
    /// The product's shared image lists, small (16x16) and large (32x32), with the same image at
    /// the same index in both. The indexes the pages use are the constants below; the others are blank.
    /// </summary>
    public sealed class SImageLists
    {
        public const int Success = 63;
        public const int Warning = 64;
        public const int Error = 65;
        public const int InProgress = 66;
        public const int Host = 79;
        /// <summary>
        /// Count must stay above the highest constant (Host = 79); any index at or past Count has
        /// no image in either list.
        /// </summary>
        private const int Count = 80;

        private static SImageLists _instance;

        private readonly ImageList _small;
        private readonly ImageList _large;

        private SImageLists()
        {
            _small = Create(16);
            _large = Create(32);
        }

        public static SImageLists Instance
        {
            // The instance is created on first read; both lists are drawn then, not at type load.
            get { return _instance ?? (_instance = new SImageLists()); }
        }

        public ImageList SmallImageList
        {
            get { return _small; }
        }

        public ImageList LargeImageList
        {
            get { return _large; }
        }

        /// <summary>
        /// The index of an infrastructure item's image; the items the tools list are hosts.
        /// </summary>
        public static int GetImageIndex(IHvItem item, bool small)
        {
            // The same index serves both sizes, so neither the item nor the small flag changes the
            // result.
            return Host;
        }

        private static ImageList Create(int size)
        {
            ImageList list = new ImageList { ImageSize = new Size(size, size), ColorDepth = ColorDepth.Depth32Bit };
            for (int i = 0; i < Count; i++)
                list.Images.Add(Draw(i, size));
            return list;
        }

        private static Bitmap Draw(int index, int size)
        {
            Bitmap bmp = new Bitmap(size, size);
            // One grid unit in pixels, for example 1 at 16 pixels and 2 at 32, so a point at (8u,
            // 8u) is the centre of either bitmap.
            float u = size / 16f;
            using (Graphics g = Graphics.FromImage(bmp))
            using (Pen pen = new Pen(Color.White, 2 * u))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // The round badge spans units 1 to 15, leaving a one-unit margin; at 32 pixels it
                // is the rectangle (2, 2, 28, 28).
                RectangleF dot = new RectangleF(u, u, 14 * u, 14 * u);
                switch (index)
                {
                    case Success:
                        g.FillEllipse(Brushes.ForestGreen, dot);
                        g.DrawLines(pen, new[] { new PointF(4 * u, 8 * u), new PointF(7 * u, 11 * u), new PointF(12 * u, 5 * u) });
                        break;
                    case Warning:
                        // Triangle with its apex at top centre; the two black rectangles below
                        // form the bar and dot of an exclamation mark.
                        g.FillPolygon(Brushes.Gold, new[] { new PointF(8 * u, u), new PointF(15 * u, 15 * u), new PointF(u, 15 * u) });
                        g.FillRectangle(Brushes.Black, 7 * u, 6 * u, 2 * u, 5 * u);
                        g.FillRectangle(Brushes.Black, 7 * u, 12 * u, 2 * u, 2 * u);
                        break;
                    case Error:
                        g.FillEllipse(Brushes.Firebrick, dot);
                        g.DrawLine(pen, 5 * u, 5 * u, 11 * u, 11 * u);
                        g.DrawLine(pen, 11 * u, 5 * u, 5 * u, 11 * u);
                        break;
                    case InProgress:
                        g.FillEllipse(Brushes.RoyalBlue, dot);
                        // Clock hands drawn from the centre, straight up and then down to the
                        // right.
                        g.DrawLines(pen, new[] { new PointF(8 * u, 4 * u), new PointF(8 * u, 8 * u), new PointF(11 * u, 10 * u) });
                        break;
                    case Host:
                        // A monitor: an outer frame, a lighter screen inset one unit on each side,
                        // and a stand under it.
                        g.FillRectangle(Brushes.SteelBlue, 2 * u, 2 * u, 12 * u, 9 * u);
                        g.FillRectangle(Brushes.LightSteelBlue, 3 * u, 3 * u, 10 * u, 7 * u);
                        g.FillRectangle(Brushes.DimGray, 5 * u, 12 * u, 6 * u, 2 * u);
                        break;
                }
            }
            return bmp;
        }
    }
}
