/*
 * Paints one waypoint marker: a round badge with a downward pointer, red when highlighted and
 * purple otherwise, with a number in the badge. The overlay sets the number and highlight and
 * positions it; painting reads those two fields. Setting them only stores the value, and it shows
 * the next time the control paints.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Dashboard {
    internal sealed class VehicleMarker : Control {
        private int number;
        private bool highlighted;

        public int GetNumber() {
            return number;
        }

        public void SetNumber(int value) {
            number = value;
        }

        public bool GetHighlighted() {
            return highlighted;
        }

        public void SetHighlighted(bool value) {
            highlighted = value;
        }

        public VehicleMarker() {
            // 46x62 gives a 38 px circle (Width-8) with room below it for the pointer.
            this.Size = new Size(46, 62);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override CreateParams CreateParams {
            get {
                CreateParams parameters = base.CreateParams;
                // Adds WS_EX_TRANSPARENT, as the overlay does, so the overlay and the windows
                // behind it show around the badge.
                parameters.ExStyle |= 0x00000020;
                return parameters;
            }
        }

        /// <summary>
        /// Empty, so only the badge shapes cover what lies beneath.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Color fillColor = this.GetHighlighted() ? Color.FromArgb(239, 37, 48) : Color.FromArgb(166, 72, 209);

            // The pointer tip is 4 px above the bottom edge, at (23, 58) for the default size; the
            // overlay relies on this when it places the marker.
            Point[] pointer = {
                new Point(Width / 2, Height - 4),
                new Point(Width / 2 - 9, Height - 20),
                new Point(Width / 2 + 9, Height - 20)
            };

            using (SolidBrush shadow = new SolidBrush(Color.FromArgb(95, 0, 0, 0))) {
                // The shadow is the same circle shifted 2 px right and 7 px down.
                graphics.FillEllipse(shadow, 6, 9, Width - 8, Width - 8);
            }
            using (SolidBrush fill = new SolidBrush(fillColor)) {
                graphics.FillEllipse(fill, 4, 2, Width - 8, Width - 8);
                graphics.FillPolygon(fill, pointer);
            }
            using (Pen ring = new Pen(Color.White, 3)) {
                graphics.DrawEllipse(ring, 7, 5, Width - 14, Width - 14);
            }

            // Zero or negative numbers show a fixed table string instead of a digit.
            string label = this.GetNumber() > 0 ? this.GetNumber().ToString(CultureInfo.InvariantCulture) : Resources.StringTable.GetCachedString315();
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 13f))
            using (SolidBrush textBrush = new SolidBrush(Color.White))
            using (StringFormat format = GraphicsHelpers.CenteredStringFormat()) {
                graphics.DrawString(label, font, textBrush, new RectangleF(4, 5, Width - 8, Width - 10), format);
            }
        }
    }
}
