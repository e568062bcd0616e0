/*
 * A custom-drawn control that shows and edits a volume percentage read from and written to
 * VolumeSettings. OnPaint draws a header with a back button, a card holding a label and the
 * current percentage, a slider track with a thumb, and a test-sound button. The paint code and the
 * mouse hit tests both take their rectangles from the same Get* helpers, so the drawn layout and
 * the clickable areas move together. Mouse drags and keys change Value, and Commit stores it. The
 * back button and Escape also raise Confirmed after storing it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Resources;

namespace Dashboard
{
    /// <summary>
    /// Value is only persisted through Commit. A drag changes it on every move but stores it only
    /// on release or when capture is lost.
    /// </summary>
    internal sealed class SliderPanel : Control
    {
        /// <summary>
        /// Raised by the back button and by Escape, after Commit, so handlers see the stored volume
        /// already updated. Callers with no subscribers are skipped by the null check.
        /// </summary>
        public event Action Confirmed;
        /// <summary>
        /// Volume percentage. The mouse and keyboard paths clamp it to 0..100, while values loaded
        /// from VolumeSettings are used as returned.
        /// </summary>
        private int Value;
        /// <summary>
        /// True from a left press on the slider until mouse-up or loss of capture.
        /// </summary>
        private bool Dragging;

        public SliderPanel()
        {
            // Every Value change repaints the whole control, so double buffering avoids flicker.
            // TabStop lets the control take focus for the keyboard handling.
            DoubleBuffered = true;
            BackColor = Color.FromArgb(20, 22, 27);
            TabStop = true;
            Value = VolumeSettings.GetVolume();
        }

        /// <summary>
        /// Re-reads the stored volume and repaints, so the display follows a value set elsewhere.
        /// </summary>
        public void ReloadValue()
        {
            Value = VolumeSettings.GetVolume();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.FromArgb(20, 22, 27));

            // Header band is 112 pixels tall across the full width.
            using (SolidBrush header = new SolidBrush(Color.FromArgb(24, 27, 33)))
                g.FillRectangle(header, 0, 0, Width, 112);

            this.DrawBackButton(g);

            using (Font titleFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), 26f))
            using (Font subtitleFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString29(), 12f))
            using (SolidBrush title = new SolidBrush(Color.White))
            using (SolidBrush subtitle = new SolidBrush(Color.FromArgb(164, 171, 182)))
            {
                g.DrawString(Localization.Translate(StringTable.GetCachedString34(), StringTable.GetCachedString297()), titleFont, title, 96, 28);
                g.DrawString(Localization.Translate(StringTable.GetCachedString32(), StringTable.GetCachedString298()), subtitleFont, subtitle, 99, 72);
            }

            Rectangle card = this.GetCard();
            using (SolidBrush cardBrush = new SolidBrush(Color.FromArgb(31, 35, 42)))
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(card, 8))
                g.FillPath(cardBrush, path);

            using (Font labelFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), 11f))
            using (Font valueFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), 18f))
            using (Font percentFont = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), 17f))
            using (SolidBrush accent = new SolidBrush(Color.FromArgb(52, 211, 108)))
            using (SolidBrush white = new SolidBrush(Color.White))
            using (SolidBrush muted = new SolidBrush(Color.FromArgb(164, 171, 182)))
            {
                g.DrawString(Localization.Translate(StringTable.GetCachedString299(), StringTable.GetCachedString300()), labelFont, accent, card.Left + 32, card.Top + 24);
                g.DrawString(Localization.Translate(StringTable.GetCachedString301(), StringTable.GetCachedString302()), valueFont, white, card.Left + 32, card.Top + 62);
                // The percentage is right-aligned by measuring its width and subtracting it from
                // the card's right edge minus a 32-pixel margin.
                string percent = Value.ToString(CultureInfo.InvariantCulture) + StringTable.GetCachedString303();
                SizeF size = g.MeasureString(percent, percentFont);
                g.DrawString(percent, percentFont, muted, card.Right - 32 - size.Width, card.Top + 64);
            }

            this.DrawSlider(g);
            this.DrawTestSoundButton(g);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            // The back button is tested first. Commit runs before Confirmed so the stored volume
            // is current when the panel is left.
            if (this.GetBackRect().Contains(e.Location))
            {
                this.Commit();
                if (Confirmed != null)
                    Confirmed();
                return;
            }

            if (this.GetTestSoundRect().Contains(e.Location))
            {
                this.Commit();
                // Commit before playing, so the sound is queued after the new volume has been
                // stored.
                SoundQueue.Enqueue(StringTable.GetCachedString304(), StringTable.GetCachedString24());
                Invalidate();
                return;
            }

            Rectangle sliderRect = this.GetSliderRect();
            // The track is only 10 pixels tall, so the hit area is grown 22 pixels above and
            // below, giving a 54-pixel target. Its width is unchanged.
            sliderRect.Inflate(0, 22);
            if (sliderRect.Contains(e.Location))
            {
                Dragging = true;
                // Capturing the mouse keeps move and up events coming even when the pointer leaves
                // the control mid-drag.
                Capture = true;
                this.SetValueFromMouse(e.X);
            }

            // Reached only when neither button was hit, since both return early.
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Dragging)
                this.SetValueFromMouse(e.X);

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Dragging)
            {
                // Dragging is cleared before releasing capture. Setting Capture to false raises
                // OnMouseCaptureChanged, which then sees Dragging false and does not commit a
                // second time.
                Dragging = false;
                Capture = false;
                this.SetValueFromMouse(e.X);
                this.Commit();
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            // Capture taken away without a mouse-up ends the drag and stores the last dragged
            // value.
            if (Dragging && !Capture)
            {
                Dragging = false;
                this.Commit();
            }

            base.OnMouseCaptureChanged(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys are normally consumed for focus navigation. Returning true here lets them
            // reach OnKeyDown.
            return keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Arrows step by 5, Home or M go to 0, and End goes to 100. For example, Value 98 plus
            // Right gives 103, which is clamped to 100 below.
            int next = Value;
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down)
                next -= 5;
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up)
                next += 5;
            else if (e.KeyCode == Keys.Home || e.KeyCode == Keys.M)
                next = 0;
            else if (e.KeyCode == Keys.End)
                next = 100;
            else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                // Return and Space store and play the test sound without changing Value.
                this.Commit();
                SoundQueue.Enqueue(StringTable.GetCachedString304(), StringTable.GetCachedString24());
                e.Handled = true;
                return;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.Commit();
                if (Confirmed != null)
                    Confirmed();
                e.Handled = true;
                return;
            }
            else
            {
                // Unrecognised keys go to the base handler and stay unhandled.
                base.OnKeyDown(e);
                return;
            }

            Value = Math.Max(0, Math.Min(100, next));
            this.Commit();
            Invalidate();
            e.Handled = true;
        }

        private void DrawBackButton(Graphics g)
        {
            Rectangle icon = this.GetBackRect();
            using (SolidBrush circle = new SolidBrush(Color.FromArgb(48, 53, 62)))
                g.FillEllipse(circle, icon);

            using (Pen pen = new Pen(Color.White, 3))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                // Draws a left-pointing chevron. With the fixed 48-pixel icon at (28,30), the
                // middle is y=54 and the points are (56,44), (46,54) and (56,64).
                int top = icon.Top + icon.Height / 2;
                g.DrawLine(pen, icon.Left + 28, top - 10, icon.Left + 18, top);
                g.DrawLine(pen, icon.Left + 18, top, icon.Left + 28, top + 10);
            }
        }

        private void DrawSlider(Graphics g)
        {
            Rectangle rect = this.GetSliderRect();
            // Pixel width of the filled part. For example, a 740-pixel track at Value 37 gives
            // 273.8, which rounds to 274.
            int filled = (int)Math.Round(rect.Width * (double)Value / 100.0);

            using (SolidBrush background = new SolidBrush(Color.FromArgb(74, 80, 90)))
            using (GraphicsPath trackPath = GraphicsHelpers.RoundedRectPath(rect, rect.Height / 2))
                g.FillPath(background, trackPath);

            // The green fill is skipped at zero, so no zero-width rounded path is built.
            if (filled > 0)
            {
                Rectangle fillRect = new Rectangle(rect.Left, rect.Top, filled, rect.Height);
                using (SolidBrush fill = new SolidBrush(Color.FromArgb(52, 211, 108)))
                using (GraphicsPath fillPath = GraphicsHelpers.RoundedRectPath(fillRect, fillRect.Height / 2))
                    g.FillPath(fill, fillPath);
            }

            int x = rect.Left + filled;
            // A 28-pixel circle centred on the fill's end and the track's vertical middle. Its
            // shadow is drawn first, offset 2 right and 4 down.
            Rectangle thumb = new Rectangle(x - 14, rect.Top + rect.Height / 2 - 14, 28, 28);
            using (SolidBrush shadow = new SolidBrush(Color.FromArgb(55, 0, 0, 0)))
                g.FillEllipse(shadow, thumb.Left + 2, thumb.Top + 4, thumb.Width, thumb.Height);
            using (SolidBrush white = new SolidBrush(Color.White))
                g.FillEllipse(white, thumb);

            using (Font font = GraphicsHelpers.CreateFont(StringTable.GetCachedString29(), 11f))
            using (SolidBrush muted = new SolidBrush(Color.FromArgb(164, 171, 182)))
            {
                // End labels sit 18 pixels below the track, the right one aligned to the track's
                // right end by its measured width.
                g.DrawString(StringTable.GetCachedString154(), font, muted, rect.Left, rect.Bottom + 18);
                string max = StringTable.GetCachedString305();
                SizeF size = g.MeasureString(max, font);
                g.DrawString(max, font, muted, rect.Right - size.Width, rect.Bottom + 18);
            }
        }

        private void DrawTestSoundButton(Graphics g)
        {
            Rectangle rect = this.GetTestSoundRect();
            using (SolidBrush buttonBrush = new SolidBrush(Color.FromArgb(43, 48, 57)))
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(rect, 8))
                g.FillPath(buttonBrush, path);

            int x = rect.Left + 20;
            int y = rect.Top + rect.Height / 2;
            using (SolidBrush white = new SolidBrush(Color.White))
            {
                // Speaker shape: a 7-pixel box on the left widening into a cone that spans 26
                // pixels at x+15.
                Point[] speaker = new Point[]
                {
                    new Point(x, y - 5),
                    new Point(x + 7, y - 5),
                    new Point(x + 15, y - 13),
                    new Point(x + 15, y + 13),
                    new Point(x + 7, y + 5),
                    new Point(x, y + 5)
                };
                g.FillPolygon(white, speaker);
            }

            using (Pen pen = new Pen(Color.FromArgb(52, 211, 108), 2.5f))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                // Sound-wave arc to the right of the speaker, sweeping 110 degrees from -55,
                // symmetric about the horizontal.
                g.DrawArc(pen, x + 10, y - 11, 20, 22, -55, 110);
            }

            using (Font font = GraphicsHelpers.CreateFont(StringTable.GetCachedString104(), 13f))
            using (SolidBrush white = new SolidBrush(Color.White))
                g.DrawString(Localization.Translate(StringTable.GetCachedString306(), StringTable.GetCachedString307()), font, white, rect.Left + 60, rect.Top + 14);

        }

        private void SetValueFromMouse(int x)
        {
            Rectangle rect = this.GetSliderRect();
            // Maps the pointer x to a fraction of the track, with the divisor kept at least 1. For
            // example, a track at Left 130 and Width 740 with x=500 gives 0.5, so Value becomes
            // 50. A point left of the track clamps to 0.
            double ratio = ((double)(x - rect.Left) / Math.Max(1, rect.Width));
            Value = (int)Math.Round(Math.Max(0d, Math.Min(1d, ratio)) * 100.0);
            Invalidate();
        }

        /// <summary>
        /// Only stores the value; callers repaint themselves where needed.
        /// </summary>
        private void Commit()
        {
            VolumeSettings.SetVolume(Value);
        }

        private Rectangle GetCard()
        {
            // Card width is Width minus 96, kept within 420..820, and centred horizontally. For
            // example, Width 600 gives 504, Width 1000 gives 820, and Width 400 gives 420, which
            // overflows the control.
            int width = Math.Min(820, Math.Max(420, Width - 96));
            return new Rectangle((Width - width) / 2, 156, width, 230);
        }

        private Rectangle GetSliderRect()
        {
            Rectangle card = this.GetCard();
            // Track is inset 40 pixels on each side of the card, 126 below its top, and 10 pixels
            // tall.
            return new Rectangle(card.Left + 40, card.Top + 126, card.Width - 80, 10);
        }

        private Rectangle GetBackRect()
        {
            // Fixed position, independent of the control's size.
            return new Rectangle(28, 30, 48, 48);
        }

        private Rectangle GetTestSoundRect()
        {
            Rectangle card = this.GetCard();
            // Right-aligned with the card and placed 28 pixels below it.
            return new Rectangle(card.Right - 184, card.Bottom + 28, 184, 52);
        }
    }
}
