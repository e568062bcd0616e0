/*
 * Draws a narrow, rounded dark panel at any size by scaling a fixed 69 by 415 design layout. The
 * panel holds a clock and signal header, up to four icon tiles and a bottom home button. Paint and
 * click handling both rebuild the item list from ServiceCatalog and place tiles through
 * GetItemTop, so hit areas follow the drawn positions. MenuItem loads its image file once, and
 * GraphicsHelpers turns it into a rounded, cached bitmap drawn by TryDrawIcon, with a gradient
 * tile as fallback. LicenseConstants holds fixed settings for the licence client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Resources;

namespace Dashboard
{
    internal sealed class DashboardPanel : Control
    {
        /// <summary>
        /// Raised when a click lands in the bottom button rectangle; the click handler then returns
        /// without testing any tile.
        /// </summary>
        public event Action HomeClicked;
        public event Action PageChanged;
        public event Action Refreshed;
        public event Action Closing;
        /// <summary>
        /// Raised with the clicked tile's item; only the first four items of the display list can
        /// be hit.
        /// </summary>
        public event Action<MenuItem> MenuItemClicked;

        public DashboardPanel()
        {
            // Painting lays several fills over one another in sequence, and double buffering
            // presents them as a single frame.
            DoubleBuffered = true;
            Cursor = Cursors.Default;
            MouseClick += new MouseEventHandler(this.OnPanelMouseClick);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle bounds = new Rectangle(0, 0, Width, Height);
            // The shadow rectangle starts a few units right and down and is larger than the
            // control, so its right and bottom parts fall outside and are clipped. The path
            // gradient fades from a semi-transparent black centre to fully transparent edges.
            using (GraphicsPath shadowPath = GraphicsHelpers.RoundedRectPath(new Rectangle(ScaleX(4), ScaleY(2), Width + ScaleX(8), Height + ScaleY(4)), ScaleX(24)))
            using (PathGradientBrush shadowBrush = new PathGradientBrush(shadowPath))
            {
                shadowBrush.CenterColor = Color.FromArgb(88, 0, 0, 0);
                shadowBrush.SurroundColors = new Color[] { Color.FromArgb(0, 0, 0, 0) };
                graphics.FillPath(shadowBrush, shadowPath);
            }
            using (GraphicsPath backgroundPath = GraphicsHelpers.RoundedRectPath(bounds, ScaleX(23)))
            using (SolidBrush backgroundBrush = new SolidBrush(Color.FromArgb(7, 15, 28)))
            {
                graphics.FillPath(backgroundBrush, backgroundPath);
            }
            // The border is inset by one scaled unit with a slightly smaller radius so the stroke
            // sits inside the filled shape; the pen is at least one pixel wide.
            using (GraphicsPath borderPath = GraphicsHelpers.RoundedRectPath(new Rectangle(ScaleX(1), ScaleY(1), Width - ScaleX(2), Height - ScaleY(2)), ScaleX(22)))
            using (Pen borderPen = new Pen(Color.FromArgb(28, 255, 255, 255), Math.Max(1, ScaleX(1))))
            {
                graphics.DrawPath(borderPen, borderPath);
            }
            DrawHeader(graphics);
            // The list is rebuilt on every paint and at most four items are drawn; GetItemTop gets
            // the capped count so the visible tiles are centred as a group.
            List<MenuItem> items = ServiceCatalog.BuildDisplayList();
            for (int index = 0; index < items.Count && index < 4; index++)
                DrawMenuItem(graphics, items[index], GetItemTop(index, Math.Min(4, items.Count)));
            DrawBottomButton(graphics);
        }

        /// <summary>
        /// Draws the current time centred at the top, then a group of four rising bars followed by
        /// a label, centred together as one unit below it.
        /// </summary>
        private void DrawHeader(Graphics graphics)
        {
            using (Font timeFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), ScaleFont(12.5f)))
            using (Font signalFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), ScaleFont(11.5f)))
            using (SolidBrush brush = new SolidBrush(Color.White))
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Near;
                // The format comes from the string table and DateTime.Now is read at paint time,
                // so the clock changes only when the panel repaints.
                graphics.DrawString(DateTime.Now.ToString(StringTable.GetCachedString105()), timeFont, brush, new Rectangle(0, ScaleY(5), Width, ScaleY(26)), format);
                int barWidth = Math.Max(2, ScaleX(3));
                int barGap = Math.Max(2, ScaleX(2));
                // At design width 69, barWidth is 3 and barGap is 2, so barsWidth = 3*4 + 2*3 =
                // 18.
                int barsWidth = barWidth * 4 + barGap * 3;
                int labelGap = Math.Max(3, ScaleX(4));
                int labelWidth = (int)Math.Ceiling(graphics.MeasureString(StringTable.GetCachedString106(), signalFont).Width);
                int totalWidth = barsWidth + labelGap + labelWidth;
                // Clamped at zero so a group wider than the panel starts at the left edge instead
                // of at a negative x.
                int left = Math.Max(0, (Width - totalWidth) / 2);
                int baseline = ScaleY(46);
                for (int bar = 0; bar < 4; bar++)
                {
                    // Heights grow by four design units per bar, 5, 9, 13 and 17 at design height,
                    // and all bars share the same bottom at baseline.
                    int barHeight = ScaleY(5 + bar * 4);
                    graphics.FillRectangle(brush, left + bar * (barWidth + barGap), baseline - barHeight, barWidth, barHeight);
                }
                graphics.DrawString(StringTable.GetCachedString106(), signalFont, brush, new Rectangle(left + barsWidth + labelGap, ScaleY(30), labelWidth, ScaleY(22)), format);
            }
        }

        /// <summary>
        /// Draws a square tile at design x 18. A shadow goes four units down, then the item image
        /// if TryDrawIcon succeeds, otherwise a diagonal gradient from a lightened accent colour to
        /// the accent colour.
        /// </summary>
        private void DrawMenuItem(Graphics graphics, MenuItem item, int top)
        {
            // Both sides use ScaleX so the tile stays square even when the panel's aspect ratio
            // differs from the design.
            Rectangle iconRect = new Rectangle(ScaleX(18), top, ScaleX(34), ScaleX(34));
            int radius = GraphicsHelpers.GetCornerRadius(iconRect);
            using (GraphicsPath shadowPath = GraphicsHelpers.RoundedRectPath(new Rectangle(iconRect.X, iconRect.Y + ScaleY(4), iconRect.Width, iconRect.Height), radius))
            using (SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(90, 0, 0, 0)))
                graphics.FillPath(shadowBrush, shadowPath);
            if (GraphicsHelpers.TryDrawIcon(graphics, item, iconRect, radius))
                return;
            using (GraphicsPath iconPath = GraphicsHelpers.RoundedRectPath(iconRect, radius))
            using (LinearGradientBrush iconBrush = new LinearGradientBrush(iconRect, GraphicsHelpers.Lighten(item.AccentColor), item.AccentColor, 45f))
                graphics.FillPath(iconBrush, iconPath);
        }

        /// <summary>
        /// Only a drop shadow and an outline are drawn, so the button is hollow.
        /// </summary>
        private void DrawBottomButton(Graphics graphics)
        {
            Rectangle buttonRect = GetBottomButtonRect();
            using (GraphicsPath shadowPath = GraphicsHelpers.RoundedRectPath(new Rectangle(buttonRect.X + ScaleX(1), buttonRect.Y + ScaleY(2), buttonRect.Width, buttonRect.Height), ScaleX(8)))
            using (SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(105, 0, 0, 0)))
                graphics.FillPath(shadowBrush, shadowPath);
            using (GraphicsPath outlinePath = GraphicsHelpers.RoundedRectPath(buttonRect, ScaleX(8)))
            using (Pen outlinePen = new Pen(Color.FromArgb(245, 250, 255), Math.Max(2, ScaleX(3))))
                graphics.DrawPath(outlinePen, outlinePath);
        }

        private void OnPanelMouseClick(object sender, MouseEventArgs e)
        {
            // The bottom button is tested first and wins wherever it overlaps a tile.
            if (GetBottomButtonRect().Contains(e.Location))
            {
                if (HomeClicked != null)
                    HomeClicked();
                return;
            }
            List<MenuItem> items = ServiceCatalog.BuildDisplayList();
            for (int index = 0; index < items.Count && index < 4; index++)
            {
                // The hit square is 44 units wide starting at x 14, larger than the 34-unit tile
                // at x 18, and begins four units above the tile top. This makes the target larger
                // than the drawn icon.
                Rectangle hitRect = new Rectangle(ScaleX(14), GetItemTop(index, Math.Min(4, items.Count)) - ScaleY(4), ScaleX(44), ScaleX(44));
                if (hitRect.Contains(e.Location))
                {
                    if (MenuItemClicked != null)
                        MenuItemClicked(items[index]);
                    return;
                }
            }
        }

        /// <summary>
        /// Shared by painting and click testing so the drawn button and its hit area match; it sits
        /// 55 design units above the bottom edge and stays square through ScaleX.
        /// </summary>
        private Rectangle GetBottomButtonRect()
        {
            return new Rectangle(ScaleX(24), Height - ScaleY(55), ScaleX(24), ScaleX(24));
        }

        /// <summary>
        /// Centres count tiles of 34 units with 24-unit gaps between design y 112 and 96 units
        /// above the bottom. At 69 by 415 with two tiles the total is 92 and the free space 207 -
        /// 92 = 115, so the tops are 169 and 227. Four tiles total 208, more than 207, so the
        /// offset clamps to 0 and the tiles start at 112.
        /// </summary>
        private int GetItemTop(int index, int count)
        {
            int itemSize = ScaleX(34);
            int gap = ScaleY(24);
            int areaTop = ScaleY(112);
            int areaBottom = Height - ScaleY(96);
            int totalHeight = count * itemSize + Math.Max(0, count - 1) * gap;
            return areaTop + Math.Max(0, areaBottom - areaTop - totalHeight) / 2 + index * (itemSize + gap);
        }

        /// <summary>
        /// Maps a design x to pixels: with Width 138, ScaleX(34) = round(34*138/69) = 68; the int
        /// product is divided as a double.
        /// </summary>
        private int ScaleX(int value)
        {
            return (int)Math.Round(value * Width / 69d);
        }

        /// <summary>
        /// Same mapping vertically against the 415-unit design height.
        /// </summary>
        private int ScaleY(int value)
        {
            return (int)Math.Round(value * Height / 415d);
        }

        /// <summary>
        /// Takes the smaller of the two ratios so text grows only as much as the tighter axis
        /// allows; CreateFont then raises anything below 8 points.
        /// </summary>
        private float ScaleFont(float value)
        {
            return (float)(value * Math.Min(Width / 69d, Height / 415d));
        }
    }

    /// <summary>
    /// Describes one panel entry, and the image fields are its only mutable state.
    /// </summary>
    internal sealed class MenuItem
    {
        public readonly string Id;
        public readonly string Label;
        public readonly Color AccentColor;
        public readonly string ImageFileName;
        public readonly string Url;
        private Image image;
        /// <summary>
        /// Set before the load attempt, so a missing or unreadable file is tried once and LoadImage
        /// keeps returning null afterwards.
        /// </summary>
        private bool imageLoaded;

        public MenuItem(string id, string label, Color accentColor, string imageFileName, string url = null)
        {
            Id = id;
            Label = label;
            AccentColor = accentColor;
            ImageFileName = imageFileName;
            Url = url;
        }

        /// <summary>
        /// Two ids, matched case-insensitively, map to translated titles; any other item returns
        /// its Id, not its Label.
        /// </summary>
        public string ResolveTitle()
        {
            if (string.Equals(Id, StringTable.GetCachedString34(), StringComparison.OrdinalIgnoreCase))
                return Localization.Translate(StringTable.GetCachedString34(), StringTable.GetCachedString297());
            if (string.Equals(Id, StringTable.GetCachedString32(), StringComparison.OrdinalIgnoreCase))
                return Localization.Translate(StringTable.GetCachedString32(), StringTable.GetCachedString298());
            return Id;
        }

        public Image LoadImage()
        {
            if (imageLoaded)
                return image;
            imageLoaded = true;
            try
            {
                // Images are read from a folder under the application base directory whose name
                // comes from the string table.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetCachedString6(), ImageFileName);
                // The file opens with FileShare.ReadWrite so it can be read while others hold it
                // open. The decoded image is copied into a new Bitmap because an Image from
                // FromStream needs its stream open, and this stream closes with the using block.
                if (File.Exists(path))
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (Image source = Image.FromStream(stream))
                        image = new Bitmap(source);
            }
            catch
            {
                // Any read or decode failure leaves the item without an image, and DrawMenuItem
                // then draws the gradient tile.
                image = null;
            }
            return image;
        }
    }

    internal static class GraphicsHelpers
    {
        private static readonly object cacheLock = new object();
        /// <summary>
        /// Keyed case-insensitively by file name, size and radius. Entries are never removed and
        /// the bitmaps are handed out shared, so drawing code must not dispose them.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> iconCache = new Dictionary<string, Bitmap>(StringComparer.OrdinalIgnoreCase);

        public static GraphicsPath RoundedRectPath(Rectangle bounds, int radius)
        {
            // The diameter is at least 2 so a zero or negative radius still gives valid arcs; the
            // arcs run clockwise from the top-left and CloseFigure joins them with straight edges.
            int diameter = Math.Max(2, radius * 2);
            GraphicsPath path = new GraphicsPath();
            path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
            path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
            path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Scales size to cover bounds while keeping its aspect, then centres it so overflow spills
        /// equally on both sides. Bounds 136x136 and image 200x100 give scale max(0.68, 1.36) =
        /// 1.36, so the result is 272x136 at x -68.
        /// </summary>
        public static Rectangle CenterCoverRect(Rectangle bounds, Size size)
        {
            float scale = Math.Max((float)bounds.Width / size.Width, (float)bounds.Height / size.Height);
            int width = (int)Math.Ceiling(size.Width * scale);
            int height = (int)Math.Ceiling(size.Height * scale);
            return new Rectangle(bounds.Left + (bounds.Width - width) / 2, bounds.Top + (bounds.Height - height) / 2, width, height);
        }

        public static Color Lighten(Color color)
        {
            // Adds 48 to each channel, capped at 255, and returns an opaque colour: (200,100,20)
            // becomes (248,148,68).
            return Color.FromArgb(Math.Min(255, color.R + 48), Math.Min(255, color.G + 48), Math.Min(255, color.B + 48));
        }

        public static StringFormat CenteredStringFormat()
        {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            return format;
        }

        public static Font CreateFont(string family, float size)
        {
            return new Font(family, Math.Max(8f, size), FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>
        /// Returns false without drawing when the item has no image or the bounds are empty, so the
        /// caller draws the fallback; the radius passed on is at least 1.
        /// </summary>
        public static bool TryDrawIcon(Graphics graphics, MenuItem item, Rectangle bounds, int radius)
        {
            Image image = item.LoadImage();
            if (image == null || bounds.Width <= 0 || bounds.Height <= 0)
                return false;
            Bitmap icon = GetRoundedIcon(item.ImageFileName, image, bounds.Size, Math.Max(1, radius));
            // The cached icon already has the bounds size, so it is drawn unscaled at the bounds
            // origin.
            graphics.DrawImageUnscaled(icon, bounds.Location);
            return true;
        }

        public static int GetCornerRadius(Rectangle bounds)
        {
            int size = Math.Min(bounds.Width, bounds.Height);
            // Roughly a quarter of the shorter side and at least 2: a 34-pixel tile gets
            // round(9.01) = 9.
            return Math.Max(2, (int)Math.Round(size * 0.265));
        }

        /// <summary>
        /// Renders the image clipped to a rounded rectangle at four times the target size, then
        /// downsamples, which smooths the clip edge. The lock covers both lookup and rendering, so
        /// concurrent callers for one key build it once.
        /// </summary>
        private static Bitmap GetRoundedIcon(string name, Image image, Size size, int radius)
        {
            // String-table separators sit between the name, width, height and radius so that
            // different combinations produce different keys.
            string key = (name ?? string.Empty) + StringTable.GetCachedString379() + size.Width.ToString(CultureInfo.InvariantCulture) + StringTable.GetCachedString380() + size.Height.ToString(CultureInfo.InvariantCulture) + StringTable.GetCachedString379() + radius.ToString(CultureInfo.InvariantCulture);
            lock (cacheLock)
            {
                Bitmap cached;
                if (iconCache.TryGetValue(key, out cached))
                    return cached;
                int largeWidth = size.Width * 4;
                int largeHeight = size.Height * 4;
                using (Bitmap large = new Bitmap(largeWidth, largeHeight, PixelFormat.Format32bppPArgb))
                {
                    using (Graphics largeGraphics = Graphics.FromImage(large))
                    {
                        // SourceCopy makes Clear write transparent pixels directly, and the mode
                        // goes back to SourceOver before the image is drawn.
                        largeGraphics.CompositingMode = CompositingMode.SourceCopy;
                        largeGraphics.Clear(Color.Transparent);
                        largeGraphics.CompositingMode = CompositingMode.SourceOver;
                        largeGraphics.CompositingQuality = CompositingQuality.HighQuality;
                        largeGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        largeGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        largeGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                        Rectangle largeBounds = new Rectangle(0, 0, largeWidth, largeHeight);
                        using (GraphicsPath clipPath = RoundedRectPath(largeBounds, radius * 4))
                        {
                            largeGraphics.SetClip(clipPath);
                            Rectangle imageRect = CenterCoverRect(largeBounds, image.Size);
                            using (ImageAttributes attributes = new ImageAttributes())
                            {
                                // TileFlipXY mirrors edge pixels instead of sampling outside the
                                // image, avoiding dark or transparent fringes from bicubic
                                // filtering at the borders.
                                attributes.SetWrapMode(WrapMode.TileFlipXY);
                                largeGraphics.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                            }
                            largeGraphics.ResetClip();
                        }
                    }
                    Bitmap result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
                    using (Graphics resultGraphics = Graphics.FromImage(result))
                    {
                        resultGraphics.CompositingMode = CompositingMode.SourceCopy;
                        resultGraphics.Clear(Color.Transparent);
                        resultGraphics.CompositingQuality = CompositingQuality.HighQuality;
                        resultGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        resultGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        using (ImageAttributes attributes = new ImageAttributes())
                        {
                            attributes.SetWrapMode(WrapMode.TileFlipXY);
                            resultGraphics.DrawImage(large, new Rectangle(Point.Empty, size), 0, 0, large.Width, large.Height, GraphicsUnit.Pixel, attributes);
                        }
                    }
                    // Only the downsampled result is cached; the large bitmap is disposed at the
                    // end of its using block.
                    iconCache[key] = result;
                    return result;
                }
            }
        }
    }

    /// <summary>
    /// Fixed values for the licence service protocol, with the public key given as base64 modulus
    /// and exponent strings.
    /// </summary>
    internal static class LicenseConstants
    {
        public const string AccessMode = "public";
        public const string ProtocolVersion = "1.0";
        public const string LicenseApiUrl = "https://license.example/api/license/";
        /// <summary>
        /// The renewal interval is half the lease duration.
        /// </summary>
        public const int RenewIntervalSeconds = 900;
        public const int LeaseDurationSeconds = 1800;
        public const string PublicKeyModulus = "xzwYzAB2LIIzaSA0B4aE2BVkUk+8aCGlyFOjxxmoFZMuEIFsK5XvNqfwgPGrkiYBhKT6ir3G1Qa4UjRP8jtZKnItdPMg2+DUwYd6ua8rjl6rg+Jd6D+fRVkw5OcNAlXmkjSCoc22WwIuabB7Dbw75OW1ZYthDq0M4Zu03gIoHx+wxfJFmCii76tTliRDN+qYuvjvcDmY69bzbfZYCXWwt6jbaYbTQBPpEf8wxP2BYsXUvLDsKtCXRdOfDhsO5+mMa41IXkPk1w6CNtUVJVn6zLwu2xDwrUaIGDTGJxj1Upxt2lRwrERZgkBfRazVmd3Cl5XxoE+Ve+f/Hp9dmp+4Divn+Z/Q/XPG+vmChAEP2blfMuDf524sEO0sHaC/2xqw0pN1UVF/TlZmSTO+G+YFrWv8NvOPBWhKx5uTpcIdPTD24evB0mYmTEJqFjSdUl1XnrG3TqjbYWj1SnPgMPsl8QUJSp9D4aUrjGecQMJG2Q5/iFIjgMQoh0chGtvN0PxT";
        public const string PublicKeyExponent = "AQAB";

        public static string GetStorageName()
        {
            return StringTable.GetCachedString381();
        }
    }
}
