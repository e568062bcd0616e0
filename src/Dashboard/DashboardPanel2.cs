/*
 * Draws a two-page settings dashboard entirely with GDI+ and turns mouse input on the drawn shapes
 * into settings changes. The main page shows two rows, a card with a brightness slider and width
 * and height steppers, and a reset button. The language page replaces it and shows a scrollable
 * list of languages in one or two columns. Every painter and hit test gets its rectangle from the
 * same bounds helpers, so drawing and clicking always agree on where each shape is. Those helpers
 * scale by MainScale on the main page and by ListScale on the language page. Brightness, window
 * size, pinned items and language are read from and written to SettingsStore and Localization, and
 * subscribers are then told through the confirmed and sizeConfirmed delegates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Dashboard
{
    /// <summary>
    /// Custom-drawn control with no child controls on screen: the two NumericUpDown instances it
    /// adds are kept hidden and hold the width and height values and their limits, while the
    /// steppers the user sees are painted by PaintStepper and driven from OnMouseClicked.
    /// </summary>
    internal sealed class DashboardPanel2 : System.Windows.Forms.Control
    {
        /// <summary>
        /// Subscribers called after a reset or a language change, added and removed through the
        /// parameterless AddConfirmed and RemoveConfirmed.
        /// </summary>
        private Action confirmed;
        /// <summary>
        /// Subscribers called after the apply button stores a window size; they receive the size
        /// that SettingsStore.SetWindowSize returned.
        /// </summary>
        private Action<System.Drawing.Size> sizeConfirmed;
        /// <summary>
        /// Selects the page: true paints and hit-tests the language list, false the main page. It
        /// also turns off slider dragging in OnMousePressed.
        /// </summary>
        private bool showLanguages;
        /// <summary>
        /// Set when a left press lands on the slider and cleared on release; while set, every mouse
        /// move updates the brightness.
        /// </summary>
        private bool draggingBrightness;
        /// <summary>
        /// Vertical pixel offset subtracted from each language item's top. The wheel handler keeps
        /// it between 0 and MaxScroll, and both page switches reset it to 0.
        /// </summary>
        private int languageScroll;
        /// <summary>
        /// Hidden holder for the width value; its Minimum and Maximum do the clamping for the
        /// painted stepper.
        /// </summary>
        private readonly System.Windows.Forms.NumericUpDown widthInput;
        private readonly System.Windows.Forms.NumericUpDown heightInput;

        /// <summary>
        /// Adds a handler without a lock: it reads the current delegate, builds the combined one,
        /// and stores it only if the field still holds the value it read. Otherwise it retries with
        /// the newer value, so two threads subscribing at once cannot lose each other's handler.
        /// </summary>
        public void AddConfirmed(Action value)
        {
            Action action = this.confirmed;
            Action action2;
            do
            {
                action2 = action;
                Action value2 = (Action)System.Delegate.Combine(action2, value);
                // CompareExchange returns what the field held before; when that equals action2 the
                // swap took place and the loop ends.
                action = System.Threading.Interlocked.CompareExchange<Action>(ref this.confirmed, value2, action2);
            }
            while (action != action2);
        }

        /// <summary>
        /// Removes a handler with the same compare-and-swap retry loop as AddConfirmed.
        /// Delegate.Remove takes out the last matching entry, leaves the list unchanged if the
        /// handler is absent, and yields null once the last handler is gone.
        /// </summary>
        public void RemoveConfirmed(Action value)
        {
            Action action = this.confirmed;
            Action action2;
            do
            {
                action2 = action;
                Action value2 = (Action)System.Delegate.Remove(action2, value);
                action = System.Threading.Interlocked.CompareExchange<Action>(ref this.confirmed, value2, action2);
            }
            while (action != action2);
        }

        /// <summary>
        /// Overload for size subscribers; the compiler picks it when the handler takes a Size, and
        /// it stores into sizeConfirmed with the same retry loop.
        /// </summary>
        public void AddConfirmed(Action<System.Drawing.Size> value)
        {
            Action<System.Drawing.Size> action = this.sizeConfirmed;
            Action<System.Drawing.Size> action2;
            do
            {
                action2 = action;
                Action<System.Drawing.Size> value2 = (Action<System.Drawing.Size>)System.Delegate.Combine(action2, value);
                action = System.Threading.Interlocked.CompareExchange<Action<System.Drawing.Size>>(ref this.sizeConfirmed, value2, action2);
            }
            while (action != action2);
        }

        /// <summary>
        /// Removes a size subscriber from sizeConfirmed using the same compare-and-swap loop as the
        /// other accessors.
        /// </summary>
        public void RemoveConfirmed(Action<System.Drawing.Size> value)
        {
            Action<System.Drawing.Size> action = this.sizeConfirmed;
            Action<System.Drawing.Size> action2;
            do
            {
                action2 = action;
                Action<System.Drawing.Size> value2 = (Action<System.Drawing.Size>)System.Delegate.Remove(action2, value);
                action = System.Threading.Interlocked.CompareExchange<Action<System.Drawing.Size>>(ref this.sizeConfirmed, value2, action2);
            }
            while (action != action2);
        }

        /// <summary>
        /// The inputs must exist before ConfigureInput runs, because ConfigureInput tells them
        /// apart by comparing against the widthInput field. Their limits must be set before
        /// LoadWindowSize, which clamps the stored size into those limits.
        /// </summary>
        public DashboardPanel2()
        {
            this.widthInput = new System.Windows.Forms.NumericUpDown();
            this.heightInput = new System.Windows.Forms.NumericUpDown();
            // The main page is painted in many layered fills each time; double buffering shows
            // only the finished frame.
            this.DoubleBuffered = true;
            // Lets the control take focus, which OnMouseEntered relies on so that wheel events
            // reach the language list.
            this.TabStop = true;
            // Width and height limits come from SettingsStore, so the stepper cannot go outside
            // the window sizes it allows.
            this.ConfigureInput(this.widthInput, SettingsStore.MinimumWindowSize().Width, SettingsStore.MaximumWindowSize().Width);
            this.ConfigureInput(this.heightInput, SettingsStore.MinimumWindowSize().Height, SettingsStore.MaximumWindowSize().Height);
            this.Controls.Add(this.widthInput);
            this.Controls.Add(this.heightInput);
            this.LoadWindowSize();
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseClicked);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMousePressed);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMoved);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseReleased);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.OnMouseWheeled);
            this.MouseEnter += new System.EventHandler(this.OnMouseEntered);
            this.Resize += new System.EventHandler(this.OnResized);
            // Places the hidden inputs relative to the current size; OnResized repeats this on
            // every resize.
            this.UpdateLayout();
        }

        /// <summary>
        /// Public entry for the owner to re-run the layout and repaint the whole control, for
        /// instance after outside state such as the language has changed.
        /// </summary>
        public void RefreshLayout()
        {
            this.UpdateLayout();
            this.Invalidate();
        }

        /// <summary>
        /// Paints back to front: background first, then either the whole language page or the main
        /// page's header, rows, settings card and reset button.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Graphics graphics = e.Graphics;
            // Anti-aliasing smooths the rounded rectangles, ellipses and Bézier strokes used
            // throughout.
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            this.PaintBackground(graphics);
            // The language page fully replaces the main page, so nothing of the main page is drawn
            // under it.
            if (this.showLanguages)
            {
                this.PaintLanguagePage(graphics, this.LanguageListBounds());
                return;
            }
            this.PaintHeader(graphics);
            this.PaintRows(graphics);
            this.PaintSettingsCard(graphics);
            this.PaintResetButton(graphics, this.ResetButtonBounds());
        }

        /// <summary>
        /// Fills a dark diagonal gradient, then adds a soft blue glow from an ellipse whose centre
        /// sits near the top-left corner.
        /// </summary>
        private void PaintBackground(System.Drawing.Graphics g)
        {
            using (LinearGradientBrush brush = new LinearGradientBrush(this.ClientRectangle, Color.FromArgb(4, 9, 20), Color.FromArgb(15, 22, 36), 30f))
                g.FillRectangle(brush, this.ClientRectangle);
            // The ellipse is shifted up and left by a third and a half of the control size, so
            // only part of it is visible. Math.Max keeps its size at least 1 pixel.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(-this.Width / 3, -this.Height / 2, Math.Max(1, this.Width), Math.Max(1, this.Height));
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddEllipse(rect);
                using (PathGradientBrush brush2 = new PathGradientBrush(path))
                {
                    // The centre colour is faintly opaque and the surround colour has the same RGB
                    // at alpha 0, so the glow fades to nothing at the ellipse edge.
                    brush2.CenterColor = Color.FromArgb(34, 39, 86, 145);
                    brush2.SurroundColors = new Color[]
                    {
                        Color.FromArgb(0, 39, 86, 145)
                    };
                    g.FillPath(brush2, path);
                }
            }
        }

        /// <summary>
        /// Draws the large title at a fixed scaled offset and a small right-aligned label in a
        /// 230-wide box near the right edge.
        /// </summary>
        private void PaintHeader(System.Drawing.Graphics g)
        {
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 42f * this.MainScale))
            using (Font font2 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 10f * this.MainScale))
            using (SolidBrush brush = new SolidBrush(Color.White))
            using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(158, 177, 201)))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Near
            })
            {
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString34(), Resources.StringTable.GetCachedString297()), font, brush, this.Scaled(35), this.Scaled(43));
                // The box's left edge is Width minus 260 scaled, but never less than 300 scaled,
                // so on a narrow control the label does not slide under the title.
                g.DrawString(Resources.StringTable.GetCachedString347(), font2, brush2, new System.Drawing.Rectangle(Math.Max(this.Scaled(300), this.Width - this.Scaled(260)), this.Scaled(48), this.Scaled(230), this.Scaled(24)), format);
            }
        }

        /// <summary>
        /// Paints exactly two rows, indexes 0 and 1, each inside the rectangle RowBounds gives for
        /// it.
        /// </summary>
        private void PaintRows(System.Drawing.Graphics g)
        {
            for (int i = 0; i < 2; i++)
            {
                this.PaintRow(g, i, this.RowBounds(i));
            }
        }

        /// <summary>
        /// Draws a rounded translucent card, a 72-square icon, the translated label, and then
        /// trailing content chosen by index.
        /// </summary>
        private void PaintRow(System.Drawing.Graphics g, int index, System.Drawing.Rectangle bounds)
        {
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(bounds, this.Scaled(14)))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.FromArgb(198, 32, 39, 52), Color.FromArgb(170, 18, 25, 39), 90f))
                using (Pen pen = new Pen(Color.FromArgb(34, 137, 157, 183), 1f))
                {
                    g.FillPath(brush, path);
                    g.DrawPath(pen, path);
                }
            }
            // The icon is 27 scaled in from the left and vertically centred; at scale 1 the row is
            // 106 tall, so the icon top is 17 pixels below the row top.
            System.Drawing.Rectangle icon = new System.Drawing.Rectangle(bounds.Left + this.Scaled(27), bounds.Top + (bounds.Height - this.Scaled(72)) / 2, this.Scaled(72), this.Scaled(72));
            this.PaintRowIcon(g, index, icon);
            string text;
            if (index == 0)
            {
                text = Localization.Translate(Resources.StringTable.GetCachedString348(), Resources.StringTable.GetCachedString349());
            }
            else if (index == 1)
            {
                text = Localization.Translate(Resources.StringTable.GetCachedString350(), Resources.StringTable.GetCachedString351());
            }
            else
            {
                text = Localization.Translate(Resources.StringTable.GetCachedString350(), Resources.StringTable.GetCachedString351());
            }
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 25f * this.MainScale))
            using (SolidBrush brush2 = new SolidBrush(Color.White))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            })
            {
                // The label starts 36 scaled right of the icon. Its width is the row width less
                // 390 scaled, never below 220, which leaves room for the value text and chevron on
                // the right.
                g.DrawString(text, font, brush2, new System.Drawing.Rectangle(icon.Right + this.Scaled(36), bounds.Top, Math.Max(this.Scaled(220), bounds.Width - this.Scaled(390)), bounds.Height), format);
            }
            // Row 0 ends with a chevron only; row 1 also shows a grey translated value to the left
            // of its chevron.
            if (index == 0)
            {
                this.PaintChevron(g, bounds);
                return;
            }
            if (index == 1)
            {
                this.PaintRowValue(g, bounds, Localization.Translate(Resources.StringTable.GetCachedString352(), Resources.StringTable.GetCachedString353()), Color.FromArgb(132, 145, 163));
                this.PaintChevron(g, bounds);
            }
        }

        /// <summary>
        /// Draws right-aligned text, trimmed with an ellipsis, in a 240-wide box ending 60 scaled
        /// before the row's right edge, clear of the chevron at 37 scaled from the edge.
        /// </summary>
        private void PaintRowValue(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, string text, System.Drawing.Color color)
        {
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 21f * this.MainScale))
            using (SolidBrush brush = new SolidBrush(color))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            })
            {
                g.DrawString(text, font, brush, new System.Drawing.Rectangle(bounds.Right - this.Scaled(300), bounds.Top, this.Scaled(240), bounds.Height), format);
            }
        }

        /// <summary>
        /// Draws a right-pointing chevron as two round-capped lines meeting at a point 37 scaled
        /// from the row's right edge, centred vertically.
        /// </summary>
        private void PaintChevron(System.Drawing.Graphics g, System.Drawing.Rectangle bounds)
        {
            int centerX = bounds.Right - this.Scaled(37);
            int centerY = bounds.Top + bounds.Height / 2;
            // Scaled(2) can round down to 1 on small windows, so the stroke width is held at 2
            // pixels or more.
            using (Pen pen = new Pen(Color.FromArgb(177, 193, 213), Math.Max(2f, this.Scaled(2))))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                g.DrawLine(pen, centerX - this.Scaled(5), centerY - this.Scaled(10), centerX + this.Scaled(3), centerY);
                g.DrawLine(pen, centerX + this.Scaled(3), centerY, centerX - this.Scaled(5), centerY + this.Scaled(10));
            }
        }

        /// <summary>
        /// Fills a rounded square with a two-colour diagonal gradient picked by index, then draws a
        /// different vector glyph for index 0, for 1, for 2 and for any other index.
        /// </summary>
        private void PaintRowIcon(System.Drawing.Graphics g, int index, System.Drawing.Rectangle bounds)
        {
            Color color;
            Color color2;
            if (index == 0)
            {
                color = Color.FromArgb(85, 78, 255);
                color2 = Color.FromArgb(35, 79, 228);
            }
            else if (index == 1)
            {
                color = Color.FromArgb(119, 124, 133);
                color2 = Color.FromArgb(62, 67, 77);
            }
            else if (index == 2)
            {
                color = Color.FromArgb(109, 35, 209);
                color2 = Color.FromArgb(0, 119, 255);
            }
            else
            {
                color = Color.White;
                color2 = Color.FromArgb(224, 230, 239);
            }
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(bounds, this.Scaled(16)))
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, color, color2, 45f))
            {
                g.FillPath(brush, path);
            }
            // Index 0 glyph: an outer ellipse, a narrow inner ellipse a third of the width wide,
            // and a horizontal line through the middle.
            if (index == 0)
            {
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(bounds.Left + this.Scaled(9), bounds.Top + this.Scaled(8), bounds.Width - this.Scaled(18), bounds.Height - this.Scaled(16));
                using (Pen pen = new Pen(Color.White, Math.Max(1.4f, this.Scaled(1))))
                {
                    g.DrawEllipse(pen, rect);
                    g.DrawEllipse(pen, new System.Drawing.Rectangle(rect.Left + rect.Width / 3, rect.Top, rect.Width / 3, rect.Height));
                    g.DrawLine(pen, rect.Left, rect.Top + rect.Height / 2, rect.Right, rect.Top + rect.Height / 2);
                }
                return;
            }
            // Index 1 glyph: a white disc whose right half is covered by a dark pie from -90°
            // sweeping 180°, then outlined.
            if (index == 1)
            {
                System.Drawing.Rectangle rect2 = new System.Drawing.Rectangle(bounds.Left + this.Scaled(9), bounds.Top + this.Scaled(8), bounds.Width - this.Scaled(18), bounds.Height - this.Scaled(16));
                using (SolidBrush brush2 = new SolidBrush(Color.White))
                    g.FillEllipse(brush2, rect2);
                using (SolidBrush brush3 = new SolidBrush(Color.FromArgb(63, 68, 77)))
                    g.FillPie(brush3, rect2, -90f, 180f);
                using (Pen pen2 = new Pen(Color.FromArgb(230, 255, 255, 255), 1f))
                    g.DrawEllipse(pen2, rect2);
                return;
            }
            // Any index other than 0, 1 and 2 draws five vertical bars of different heights, each
            // centred vertically.
            if (index != 2)
            {
                int[] heights = new int[]
                {
                    26,
                    45,
                    34,
                    20,
                    10
                };
                Color[] colors = new Color[]
                {
                    Color.FromArgb(255, 42, 91),
                    Color.FromArgb(255, 82, 126),
                    Color.FromArgb(232, 35, 181),
                    Color.FromArgb(255, 106, 87),
                    Color.FromArgb(255, 140, 41)
                };
                for (int i = 0; i < heights.Length; i++)
                {
                    int height = this.Scaled(heights[i]);
                    // Bars are 5 scaled wide and start at 17, 26, 35, 44 and 53 scaled from the
                    // icon's left edge, since i times 9 is added to 17.
                    System.Drawing.Rectangle rect3 = new System.Drawing.Rectangle(bounds.Left + this.Scaled(17 + i * 9), bounds.Top + (bounds.Height - height) / 2, this.Scaled(5), height);
                    using (SolidBrush brush4 = new SolidBrush(colors[i]))
                        g.FillRectangle(brush4, rect3);
                }
                return;
            }
            // Index 2 glyph: a radial-gradient disc inset by 8 scaled, crossed by three coloured
            // round-capped Bézier curves placed relative to that disc.
            System.Drawing.Rectangle rect4 = new System.Drawing.Rectangle(bounds.Left + this.Scaled(8), bounds.Top + this.Scaled(8), bounds.Width - this.Scaled(16), bounds.Height - this.Scaled(16));
            using (GraphicsPath path2 = new GraphicsPath())
            {
                path2.AddEllipse(rect4);
                using (PathGradientBrush brush5 = new PathGradientBrush(path2))
                {
                    brush5.CenterColor = Color.FromArgb(235, 34, 51, 110);
                    brush5.SurroundColors = new Color[]
                    {
                        Color.FromArgb(255, 218, 29, 166)
                    };
                    g.FillPath(brush5, path2);
                }
            }
            using (Pen pen3 = new Pen(Color.FromArgb(215, 71, 231, 255), Math.Max(1.5f, this.Scaled(2))))
            using (Pen pen4 = new Pen(Color.FromArgb(220, 255, 91, 207), Math.Max(1.5f, this.Scaled(2))))
            using (Pen pen5 = new Pen(Color.FromArgb(225, 255, 255, 255), Math.Max(1.2f, this.Scaled(2))))
            {
                pen3.EndCap = LineCap.Round;
                pen3.StartCap = LineCap.Round;
                pen4.EndCap = LineCap.Round;
                pen4.StartCap = LineCap.Round;
                pen5.EndCap = LineCap.Round;
                pen5.StartCap = LineCap.Round;
                g.DrawBezier(pen3, rect4.Left + this.Scaled(5), rect4.Top + this.Scaled(31), rect4.Left + this.Scaled(16), rect4.Top + this.Scaled(4), rect4.Right - this.Scaled(15), rect4.Bottom - this.Scaled(3), rect4.Right - this.Scaled(4), rect4.Top + this.Scaled(23));
                g.DrawBezier(pen4, rect4.Left + this.Scaled(6), rect4.Top + this.Scaled(19), rect4.Left + this.Scaled(18), rect4.Bottom - this.Scaled(2), rect4.Right - this.Scaled(17), rect4.Top + this.Scaled(1), rect4.Right - this.Scaled(5), rect4.Bottom - this.Scaled(18));
                g.DrawBezier(pen5, rect4.Left + this.Scaled(9), rect4.Bottom - this.Scaled(13), rect4.Left + this.Scaled(21), rect4.Top + this.Scaled(13), rect4.Right - this.Scaled(19), rect4.Bottom - this.Scaled(9), rect4.Right - this.Scaled(9), rect4.Top + this.Scaled(12));
            }
        }

        /// <summary>
        /// Draws the card title 43 scaled above the card, the rounded card itself, a vertical
        /// divider, and then the brightness and size sections on either side of it.
        /// </summary>
        private void PaintSettingsCard(System.Drawing.Graphics g)
        {
            System.Drawing.Rectangle rect = this.SettingsCardBounds();
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 17f * this.MainScale))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(139, 156, 179)))
            {
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString355(), Resources.StringTable.GetCachedString356()), font, brush, rect.Left + this.Scaled(4), rect.Top - this.Scaled(43));
            }
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(rect, this.Scaled(22)))
            using (LinearGradientBrush brush2 = new LinearGradientBrush(rect, Color.FromArgb(201, 31, 38, 51), Color.FromArgb(178, 18, 25, 39), 90f))
            using (Pen pen = new Pen(Color.FromArgb(34, 137, 157, 183), 1f))
            {
                g.FillPath(brush2, path);
                g.DrawPath(pen, path);
            }
            // The divider sits at 45% of the card width. BrightnessSectionBounds and
            // SizeSectionBounds compute the same x, so a change here must be made in all three
            // places.
            int dividerX = rect.Left + rect.Width * 45 / 100;
            using (Pen pen2 = new Pen(Color.FromArgb(48, 207, 217, 230), 1f))
                g.DrawLine(pen2, dividerX, rect.Top + this.Scaled(18), dividerX, rect.Bottom - this.Scaled(18));
            this.PaintBrightnessSection(g);
            this.PaintSizeSection(g);
        }

        /// <summary>
        /// Sets the limits and look of a hidden input; the limits drive the clamping in
        /// LoadWindowSize and StepInput.
        /// </summary>
        private void ConfigureInput(System.Windows.Forms.NumericUpDown input, int minimum, int maximum)
        {
            input.Minimum = minimum;
            input.Maximum = maximum;
            // An increment of 10 matches the ±10 that the painted stepper buttons apply.
            input.Increment = new decimal(10);
            input.AutoSize = false;
            input.BorderStyle = BorderStyle.FixedSingle;
            input.BackColor = Color.FromArgb(25, 31, 43);
            input.ForeColor = Color.White;
            input.Font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 12f);
            input.TextAlign = HorizontalAlignment.Right;
            input.ThousandsSeparator = false;
            // The accessible name depends on whether the input is the width field, which is why
            // the fields are assigned before this call.
            input.AccessibleName = (object.ReferenceEquals(input, this.widthInput) ? Resources.StringTable.GetCachedString358() : Resources.StringTable.GetCachedString357());
        }

        /// <summary>
        /// Copies the stored window size into the inputs, clamped into their Minimum and Maximum.
        /// </summary>
        private void LoadWindowSize()
        {
            System.Drawing.Size size = SettingsStore.CurrentWindowSize();
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside its limits, so the
            // stored value is clamped before it is assigned.
            this.widthInput.Value = Math.Max(this.widthInput.Minimum, Math.Min(size.Width, this.widthInput.Maximum));
            this.heightInput.Value = Math.Max(this.heightInput.Minimum, Math.Min(size.Height, this.heightInput.Maximum));
        }

        /// <summary>
        /// Re-positions the hidden inputs within the size section and makes sure they stay hidden.
        /// </summary>
        private void UpdateLayout()
        {
            System.Drawing.Rectangle section = this.SizeSectionBounds();
            this.widthInput.Bounds = this.WidthInputBounds(section);
            this.heightInput.Bounds = this.HeightInputBounds(section);
            this.SetInputsVisible(false);
        }

        /// <summary>
        /// Each field is half the section width less the 46-scaled gap, held between 155 and 270
        /// scaled. At scale 1 a 500-wide section gives (500−46)/2 = 227, which is inside that
        /// range. The field sits 73 scaled below the section top, below its caption.
        /// </summary>
        private System.Drawing.Rectangle WidthInputBounds(System.Drawing.Rectangle section)
        {
            int width = Math.Min(this.Scaled(270), Math.Max(this.Scaled(155), (section.Width - this.Scaled(46)) / 2));
            return new System.Drawing.Rectangle(section.Left, section.Top + this.Scaled(73), width, this.Scaled(49));
        }

        /// <summary>
        /// The height field copies the width field's size and top and sits 46 scaled to its right.
        /// </summary>
        private System.Drawing.Rectangle HeightInputBounds(System.Drawing.Rectangle section)
        {
            System.Drawing.Rectangle widthBounds = this.WidthInputBounds(section);
            return new System.Drawing.Rectangle(widthBounds.Right + this.Scaled(46), widthBounds.Top, widthBounds.Width, widthBounds.Height);
        }

        /// <summary>
        /// Draws the section title, captions 31 scaled above each field, the two painted steppers
        /// showing the inputs' current values, and the apply button with its translated label.
        /// </summary>
        private void PaintSizeSection(System.Drawing.Graphics g)
        {
            System.Drawing.Rectangle section = this.SizeSectionBounds();
            System.Drawing.Rectangle rect = this.ApplyButtonBounds(section);
            System.Drawing.Rectangle widthBounds = this.WidthInputBounds(section);
            System.Drawing.Rectangle heightBounds = this.HeightInputBounds(section);
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 21f * this.MainScale))
            using (Font font2 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 16f * this.MainScale))
            using (SolidBrush brush = new SolidBrush(Color.White))
            using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(171, 187, 208)))
            {
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString359(), Resources.StringTable.GetCachedString360()), font, brush, section.Left, section.Top);
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString361(), Resources.StringTable.GetCachedString362()), font2, brush2, widthBounds.Left, widthBounds.Top - this.Scaled(31));
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString363(), Resources.StringTable.GetCachedString364()), font2, brush2, heightBounds.Left, heightBounds.Top - this.Scaled(31));
            }
            this.PaintStepper(g, widthBounds, (int)this.widthInput.Value);
            this.PaintStepper(g, heightBounds, (int)this.heightInput.Value);
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(rect, this.Scaled(10)))
            using (LinearGradientBrush brush3 = new LinearGradientBrush(rect, Color.FromArgb(71, 74, 83), Color.FromArgb(44, 48, 57), 90f))
            using (Pen pen = new Pen(Color.FromArgb(83, 195, 203, 216), 1f))
            {
                g.FillPath(brush3, path);
                g.DrawPath(pen, path);
            }
            using (Font font3 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 18f * this.MainScale))
            using (SolidBrush brush4 = new SolidBrush(Color.White))
            using (StringFormat format = GraphicsHelpers.CenteredStringFormat())
            {
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString365(), Resources.StringTable.GetCachedString366()), font3, brush4, rect, format);
            }
        }

        /// <summary>
        /// Paints a rounded field split into three parts: a 48-scaled decrease area on the left,
        /// the value with a suffix in the middle, and a 48-scaled increase area on the right.
        /// OnMouseClicked hit-tests the same two end areas.
        /// </summary>
        private void PaintStepper(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, int value)
        {
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(bounds, this.Scaled(10)))
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.FromArgb(61, 64, 72), Color.FromArgb(39, 43, 52), 90f))
            using (Pen pen = new Pen(Color.FromArgb(83, 195, 203, 216), 1f))
            {
                g.FillPath(brush, path);
                g.DrawPath(pen, path);
            }
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 18f * this.MainScale))
            using (Font font2 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 24f * this.MainScale))
            using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(238, 242, 248)))
            using (StringFormat format = GraphicsHelpers.CenteredStringFormat())
            {
                g.DrawString(Resources.StringTable.GetCachedString367(), font2, brush2, this.DecreaseButtonBounds(bounds), format);
                // The middle box begins after the left button and is the field width less both
                // 48-scaled buttons, never narrower than 50 scaled.
                g.DrawString(value.ToString(CultureInfo.InvariantCulture) + Resources.StringTable.GetCachedString368(), font, brush2, new System.Drawing.Rectangle(bounds.Left + this.Scaled(48), bounds.Top, Math.Max(this.Scaled(50), bounds.Width - this.Scaled(96)), bounds.Height), format);
                g.DrawString(Resources.StringTable.GetCachedString369(), font2, brush2, this.IncreaseButtonBounds(bounds), format);
            }
        }

        /// <summary>
        /// Left 48-scaled strip of a stepper; drawn by PaintStepper and hit-tested by
        /// OnMouseClicked.
        /// </summary>
        private System.Drawing.Rectangle DecreaseButtonBounds(System.Drawing.Rectangle bounds)
        {
            return new System.Drawing.Rectangle(bounds.Left, bounds.Top, this.Scaled(48), bounds.Height);
        }

        /// <summary>
        /// Right 48-scaled strip of a stepper, mirrored from DecreaseButtonBounds.
        /// </summary>
        private System.Drawing.Rectangle IncreaseButtonBounds(System.Drawing.Rectangle bounds)
        {
            return new System.Drawing.Rectangle(bounds.Right - this.Scaled(48), bounds.Top, this.Scaled(48), bounds.Height);
        }

        /// <summary>
        /// Maps the stored brightness to a fill ratio along the slider track, then draws the label,
        /// the value text, the track, the gradient fill, a round knob at the end of the fill, and a
        /// small and a large sun icon at either end.
        /// </summary>
        private void PaintBrightnessSection(System.Drawing.Graphics g)
        {
            System.Drawing.Rectangle section = this.BrightnessSectionBounds();
            System.Drawing.Rectangle rect = this.SliderBounds(section);
            int brightness = SettingsStore.Brightness();
            // The ratio is the brightness's position between the minimum and maximum; a brightness
            // halfway between them gives 0.5, which fills half the track.
            double ratio = (double)(brightness - SettingsStore.MinimumBrightness()) / (SettingsStore.MaximumBrightness() - SettingsStore.MinimumBrightness());
            // The fill is at least 1 pixel wide, so at the minimum brightness the fill path is
            // still drawn and the knob sits at the track's left edge.
            int fillWidth = Math.Max(1, (int)Math.Round(rect.Width * ratio));
            System.Drawing.Rectangle rect2 = new System.Drawing.Rectangle(rect.Left, rect.Top, fillWidth, rect.Height);
            int knobX = rect.Left + fillWidth;
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 20f * this.MainScale))
            using (Font font2 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 20f * this.MainScale))
            using (SolidBrush brush = new SolidBrush(Color.White))
            using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(171, 187, 208)))
            {
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString370(), Resources.StringTable.GetCachedString371()), font, brush, section.Left, section.Top);
                g.DrawString(brightness.ToString(CultureInfo.InvariantCulture) + Resources.StringTable.GetCachedString303(), font2, brush2, section.Right - this.Scaled(88), section.Top + this.Scaled(1));
            }
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(rect, rect.Height / 2))
            using (SolidBrush brush3 = new SolidBrush(Color.FromArgb(61, 72, 89)))
                g.FillPath(brush3, path);
            using (GraphicsPath path2 = GraphicsHelpers.RoundedRectPath(rect2, rect2.Height / 2))
            using (LinearGradientBrush brush4 = new LinearGradientBrush(rect2, Color.FromArgb(0, 122, 255), Color.FromArgb(255, 210, 62), 0f))
                g.FillPath(brush4, path2);
            // The 17-scaled knob is offset 8 left of the fill end so it is centred on it, and 5
            // scaled above the 9-scaled track so it overhangs both edges equally.
            System.Drawing.Rectangle rect3 = new System.Drawing.Rectangle(knobX - this.Scaled(8), rect.Top - this.Scaled(5), this.Scaled(17), this.Scaled(17));
            using (SolidBrush brush5 = new SolidBrush(Color.White))
            using (Pen pen = new Pen(Color.FromArgb(85, 0, 0, 0), 1.5f))
            {
                g.FillEllipse(brush5, rect3);
                g.DrawEllipse(pen, rect3);
            }
            // The small sun is centred 25 scaled into the section, left of the track start at 68
            // scaled; the large one is 43 scaled past the track's right end.
            this.PaintSun(g, section.Left + this.Scaled(25), rect.Top + rect.Height / 2, this.Scaled(12));
            this.PaintSun(g, rect.Right + this.Scaled(43), rect.Top + rect.Height / 2, this.Scaled(19));
        }

        /// <summary>
        /// Draws a circle of diameter size, with eight rays at 45° steps.
        /// </summary>
        private void PaintSun(System.Drawing.Graphics g, int centerX, int centerY, int size)
        {
            using (Pen pen = new Pen(Color.FromArgb(157, 169, 186), Math.Max(1f, this.Scaled(2))))
            {
                g.DrawEllipse(pen, centerX - size / 2, centerY - size / 2, size, size);
                for (int i = 0; i < 8; i++)
                {
                    double angle = i * Math.PI / 4.0;
                    // Rays start at a radius equal to size, twice the circle's radius, so there is
                    // a gap between circle and rays; each ray is 7 scaled long.
                    int inner = size;
                    int outer = size + this.Scaled(7);
                    g.DrawLine(pen, centerX + (int)Math.Round(Math.Cos(angle) * inner), centerY + (int)Math.Round(Math.Sin(angle) * inner), centerX + (int)Math.Round(Math.Cos(angle) * outer), centerY + (int)Math.Round(Math.Sin(angle) * outer));
                }
            }
        }

        /// <summary>
        /// Draws a red rounded button with a centred translated label; OnMouseClicked tests the
        /// same ResetButtonBounds.
        /// </summary>
        private void PaintResetButton(System.Drawing.Graphics g, System.Drawing.Rectangle bounds)
        {
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(bounds, this.Scaled(12)))
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.FromArgb(246, 48, 81), Color.FromArgb(218, 30, 62), 90f))
                g.FillPath(brush, path);
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 21f * this.MainScale))
            using (SolidBrush brush2 = new SolidBrush(Color.White))
            using (StringFormat format = GraphicsHelpers.CenteredStringFormat())
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString372(), Resources.StringTable.GetCachedString373()), font, brush2, bounds, format);
        }

        /// <summary>
        /// Draws the circular back button with an arrow, the title, and a subtitle naming the
        /// current language. It then clips to the list area, draws the column panels and every
        /// language item, restores the clip and draws the scrollbar on top.
        /// </summary>
        private void PaintLanguagePage(System.Drawing.Graphics g, System.Drawing.Rectangle listBounds)
        {
            System.Drawing.Rectangle rect = this.BackButtonBounds();
            // A corner radius of half the width turns the 42-square back button into a circle.
            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(rect, rect.Width / 2))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(43, 53, 69)))
                g.FillPath(brush, path);
            using (Pen pen = new Pen(Color.FromArgb(220, 230, 242), Math.Max(2f, this.ListScaled(2))))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                int centerX = rect.Left + rect.Width / 2;
                int centerY = rect.Top + rect.Height / 2;
                // The arrow is a horizontal shaft plus two 7-scaled diagonal strokes from its left
                // end, pointing left.
                g.DrawLine(pen, centerX + this.ListScaled(7), centerY, centerX - this.ListScaled(7), centerY);
                g.DrawLine(pen, centerX - this.ListScaled(7), centerY, centerX, centerY - this.ListScaled(7));
                g.DrawLine(pen, centerX - this.ListScaled(7), centerY, centerX, centerY + this.ListScaled(7));
            }
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 30f * this.ListScale))
            using (Font font2 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 12f * this.ListScale))
            using (SolidBrush brush2 = new SolidBrush(Color.White))
            using (SolidBrush brush3 = new SolidBrush(Color.FromArgb(165, 183, 205)))
            {
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString348(), Resources.StringTable.GetCachedString349()), font, brush2, this.ListScaled(72), this.ListScaled(8));
                g.DrawString(Localization.Translate(Resources.StringTable.GetCachedString374(), Resources.StringTable.GetCachedString375()) + Resources.StringTable.GetCachedString376() + Localization.CurrentLanguageName, font2, brush3, this.ListScaled(74), this.ListScaled(54));
            }
            // Items shifted by languageScroll may lie above or below the list; clipping to
            // listBounds hides those parts until the graphics state is restored.
            GraphicsState gstate = g.Save();
            g.SetClip(listBounds, CombineMode.Intersect);
            int columns = this.ColumnCount(listBounds);
            int gap = this.ListScaled(14);
            // Columns share the width after the 14-scaled gaps are taken out; for example, 800
            // wide in two columns gives (800−14)/2 = 393 each. The panels span the full list
            // height and do not scroll.
            int columnWidth = (listBounds.Width - gap * (columns - 1)) / columns;
            for (int i = 0; i < columns; i++)
            {
                System.Drawing.Rectangle rect2 = new System.Drawing.Rectangle(listBounds.Left + i * (columnWidth + gap), listBounds.Top, columnWidth, listBounds.Height);
                using (GraphicsPath path2 = GraphicsHelpers.RoundedRectPath(rect2, this.ListScaled(15)))
                using (LinearGradientBrush brush4 = new LinearGradientBrush(rect2, Color.FromArgb(210, 31, 38, 52), Color.FromArgb(190, 18, 25, 39), 90f))
                using (Pen pen2 = new Pen(Color.FromArgb(38, 133, 154, 181), 1f))
                {
                    g.FillPath(brush4, path2);
                    g.DrawPath(pen2, path2);
                }
            }
            IList<Language> list = Localization.Languages;
            for (int j = 0; j < list.Count; j++)
            {
                this.PaintLanguageItem(g, listBounds, j, list[j]);
            }
            g.Restore(gstate);
            // Drawn after the restore so the scrollbar is not affected by the list clip.
            this.PaintScrollBar(g, listBounds);
        }

        /// <summary>
        /// Draws one language entry at its scrolled position: a blue highlight and check mark when
        /// its code matches the current language ignoring case, the display name, the culture name
        /// on the right, and a separator line.
        /// </summary>
        private void PaintLanguageItem(System.Drawing.Graphics g, System.Drawing.Rectangle listBounds, int index, Language language)
        {
            System.Drawing.Rectangle rect = this.LanguageItemBounds(listBounds, index);
            bool selected = string.Equals(language.Code, Localization.CurrentLanguage, StringComparison.OrdinalIgnoreCase);
            if (selected)
            {
                System.Drawing.Rectangle rect2 = rect;
                // The highlight is inset 4 scaled horizontally and 3 vertically so it stays inside
                // the item and clear of the separators.
                rect2.Inflate(-this.ListScaled(4), -this.ListScaled(3));
                using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(rect2, this.ListScaled(9)))
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(54, 31, 126, 255)))
                    g.FillPath(brush, path);
            }
            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 15f * this.ListScale))
            using (Font font2 = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 11f * this.ListScale))
            using (SolidBrush brush2 = new SolidBrush(Color.White))
            using (SolidBrush brush3 = new SolidBrush(Color.FromArgb(143, 162, 186)))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            })
            {
                // The name box begins 16 scaled in and stops 125 scaled before the right edge,
                // leaving room for the culture name, which starts 104 scaled from the right and is
                // 72 wide, and for the check mark.
                g.DrawString(language.DisplayName, font, brush2, new System.Drawing.Rectangle(rect.Left + this.ListScaled(16), rect.Top, rect.Width - this.ListScaled(125), rect.Height), format);
                g.DrawString(language.CultureName, font2, brush3, new System.Drawing.Rectangle(rect.Right - this.ListScaled(104), rect.Top, this.ListScaled(72), rect.Height), format);
            }
            if (selected)
            {
                int checkX = rect.Right - this.ListScaled(22);
                int checkY = rect.Top + rect.Height / 2;
                using (Pen pen = new Pen(Color.FromArgb(61, 155, 255), Math.Max(2f, this.ListScaled(2))))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    g.DrawLine(pen, checkX - this.ListScaled(6), checkY, checkX - this.ListScaled(2), checkY + this.ListScaled(4));
                    g.DrawLine(pen, checkX - this.ListScaled(2), checkY + this.ListScaled(4), checkX + this.ListScaled(7), checkY - this.ListScaled(6));
                }
            }
            // Items fill each column top to bottom, so index modulo rows is the row within its
            // column; the separator is left off the last row of each column.
            int columns = this.ColumnCount(listBounds);
            int rows = this.RowsPerColumn(columns);
            int row = index % rows;
            if (row < rows - 1)
            {
                using (Pen pen2 = new Pen(Color.FromArgb(31, 221, 228, 238), 1f))
                    g.DrawLine(pen2, rect.Left + this.ListScaled(14), rect.Bottom - 1, rect.Right - this.ListScaled(14), rect.Bottom - 1);
            }
        }

        /// <summary>
        /// Draws nothing when all rows fit; otherwise draws a thin track inside the list's right
        /// edge and a thumb whose size and position match the visible share and the scroll offset.
        /// </summary>
        private void PaintScrollBar(System.Drawing.Graphics g, System.Drawing.Rectangle listBounds)
        {
            int maxScroll = this.MaxScroll(listBounds);
            if (maxScroll <= 0)
            {
                return;
            }
            System.Drawing.Rectangle track = new System.Drawing.Rectangle(listBounds.Right - this.ListScaled(7), listBounds.Top + this.ListScaled(10), this.ListScaled(4), listBounds.Height - this.ListScaled(20));
            // Worked example at list scale 1: a 280 track with maxScroll 132 gives content 412 and
            // thumb max(28, 280·280/412 = 190) = 190, leaving 90 of travel. A scroll of 66 puts
            // the thumb 66·90/132 = 45 below the track top.
            int contentHeight = track.Height + maxScroll;
            int thumbHeight = Math.Max(this.ListScaled(28), track.Height * track.Height / contentHeight);
            int travel = track.Height - thumbHeight;
            // When the 28-scaled minimum makes the thumb fill the whole track, travel is 0 and the
            // thumb stays at the top, which also avoids dividing by it.
            int y = track.Top + ((travel == 0) ? 0 : (this.languageScroll * travel / maxScroll));
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(43, 122, 142, 168)))
            using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(183, 204, 221, 239)))
            {
                g.FillRectangle(brush, track);
                g.FillRectangle(brush2, new System.Drawing.Rectangle(track.Left, y, track.Width, thumbHeight));
            }
        }

        /// <summary>
        /// Hit-tests the click against the current page's shapes in a fixed order and acts on the
        /// first match. Each branch either repaints or updates settings and then returns.
        /// </summary>
        private void OnMouseClicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.showLanguages)
            {
                // Back button: returns to the main page, resets the scroll, and re-runs the layout
                // before repainting.
                if (this.BackButtonBounds().Contains(e.Location))
                {
                    this.showLanguages = false;
                    this.languageScroll = 0;
                    this.UpdateLayout();
                    this.Invalidate();
                    return;
                }
                System.Drawing.Rectangle listBounds = this.LanguageListBounds();
                IList<Language> list = Localization.Languages;
                for (int i = 0; i < list.Count; i++)
                {
                    // The point must also be inside the visible list, since a scrolled item's
                    // rectangle can extend above or below the clipped area where nothing is shown.
                    if (listBounds.Contains(e.Location) && this.LanguageItemBounds(listBounds, i).Contains(e.Location))
                    {
                        this.SelectLanguage(list[i].Code);
                        return;
                    }
                }
                return;
            }
            else
            {
                // The first row opens the language page, starting at the top of the list.
                if (this.LanguageRowBounds(this.RowsBounds()).Contains(e.Location))
                {
                    this.showLanguages = true;
                    this.languageScroll = 0;
                    this.SetInputsVisible(false);
                    this.Invalidate();
                    return;
                }
                if (this.ResetButtonBounds().Contains(e.Location))
                {
                    // Reset clears the pinned settings in SettingsStore, repaints, and notifies
                    // confirmed subscribers.
                    SettingsStore.ClearPinned();
                    this.Invalidate();
                    if (this.confirmed != null)
                    {
                        this.confirmed();
                    }
                    return;
                }
                // The stepper and apply hit areas are rebuilt from the same bounds helpers that
                // PaintSizeSection uses, so clicks land where the buttons are drawn.
                System.Drawing.Rectangle section = this.SizeSectionBounds();
                System.Drawing.Rectangle widthBounds = this.WidthInputBounds(section);
                System.Drawing.Rectangle heightBounds = this.HeightInputBounds(section);
                if (this.DecreaseButtonBounds(widthBounds).Contains(e.Location))
                {
                    this.StepInput(this.widthInput, -10);
                    return;
                }
                if (this.IncreaseButtonBounds(widthBounds).Contains(e.Location))
                {
                    this.StepInput(this.widthInput, 10);
                    return;
                }
                if (this.DecreaseButtonBounds(heightBounds).Contains(e.Location))
                {
                    this.StepInput(this.heightInput, -10);
                    return;
                }
                if (this.IncreaseButtonBounds(heightBounds).Contains(e.Location))
                {
                    this.StepInput(this.heightInput, 10);
                    return;
                }
                if (this.ApplyButtonBounds(section).Contains(e.Location))
                {
                    // The store receives the stepper values and returns a size. The inputs are
                    // reloaded from the store afterwards, and subscribers get the returned size
                    // rather than the raw stepper values.
                    System.Drawing.Size size = SettingsStore.SetWindowSize(new System.Drawing.Size((int)this.widthInput.Value, (int)this.heightInput.Value));
                    this.LoadWindowSize();
                    this.Invalidate();
                    if (this.sizeConfirmed != null)
                    {
                        this.sizeConfirmed(size);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Moves an input by delta and clamps the result, since assigning outside Minimum or
        /// Maximum would throw. For example, with a maximum of 1000 and a value of 995, +10 gives
        /// 1000.
        /// </summary>
        private void StepInput(System.Windows.Forms.NumericUpDown input, int delta)
        {
            input.Value = Math.Max(input.Minimum, Math.Min(input.Maximum, input.Value + delta));
            // Only the settings card shows the stepper values, so only that area is repainted.
            this.Invalidate(this.SettingsCardBounds());
        }

        /// <summary>
        /// Wheel events only scroll on the language page. Each event moves one 52-scaled item
        /// height, up for a positive delta and down for a negative one, whatever the delta's size,
        /// clamped to 0..MaxScroll.
        /// </summary>
        private void OnMouseWheeled(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.showLanguages || e.Delta == 0)
            {
                return;
            }
            System.Drawing.Rectangle listBounds = this.LanguageListBounds();
            int maxScroll = this.MaxScroll(listBounds);
            this.languageScroll = Math.Max(0, Math.Min(maxScroll, this.languageScroll - Math.Sign(e.Delta) * this.ListScaled(52)));
            this.Invalidate(listBounds);
        }

        /// <summary>
        /// Starts a brightness drag on a left press near the slider, but only on the main page.
        /// </summary>
        private void OnMousePressed(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || this.showLanguages)
            {
                return;
            }
            System.Drawing.Rectangle slider = this.SliderBounds(this.BrightnessSectionBounds());
            // The track is only 9 scaled tall, so the hit area is widened by 12 scaled on every
            // side to make it easier to grab.
            slider.Inflate(this.Scaled(12), this.Scaled(12));
            if (!slider.Contains(e.Location))
            {
                return;
            }
            this.draggingBrightness = true;
            // Capturing the mouse keeps move and release events coming while the pointer is
            // outside the control, so the drag always ends through OnMouseReleased.
            this.Capture = true;
            this.SetBrightnessFromX(e.X);
        }

        /// <summary>
        /// While a drag is active, each move re-sets the brightness from the pointer's x.
        /// </summary>
        private void OnMouseMoved(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.draggingBrightness)
            {
                this.SetBrightnessFromX(e.X);
            }
        }

        /// <summary>
        /// Applies the release position one last time, then ends the drag and releases the capture.
        /// </summary>
        private void OnMouseReleased(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.draggingBrightness)
            {
                return;
            }
            this.SetBrightnessFromX(e.X);
            this.draggingBrightness = false;
            this.Capture = false;
        }

        /// <summary>
        /// Converts an x position into a brightness: the offset from the track's left edge divided
        /// by its width, clamped to 0..1, so dragging past either end gives the minimum or the
        /// maximum. Example: x 50 pixels into a 200-wide track gives 0.25, so the result is the
        /// minimum plus round(0.25 × range).
        /// </summary>
        private void SetBrightnessFromX(int x)
        {
            System.Drawing.Rectangle slider = this.SliderBounds(this.BrightnessSectionBounds());
            double ratio = Math.Max(0.0, Math.Min(1.0, (double)(x - slider.Left) / slider.Width));
            int brightness = SettingsStore.MinimumBrightness() + (int)Math.Round(ratio * (SettingsStore.MaximumBrightness() - SettingsStore.MinimumBrightness()));
            SettingsStore.SetBrightness(brightness);
            // Only the brightness section changes, so only it is repainted.
            this.Invalidate(this.BrightnessSectionBounds());
        }

        /// <summary>
        /// Applies the chosen language through Localization, repaints, and notifies the confirmed
        /// subscribers; the list stays open.
        /// </summary>
        private void SelectLanguage(string code)
        {
            Localization.SetLanguage(code);
            this.Invalidate();
            if (this.confirmed != null)
            {
                this.confirmed();
            }
        }

        /// <summary>
        /// Outer box of the two main-page rows: 29 scaled margins, top 138 scaled, width at least
        /// 480 scaled, height two 106 rows plus one 6 gap (218 at scale 1).
        /// </summary>
        private System.Drawing.Rectangle RowsBounds()
        {
            int margin = this.Scaled(29);
            int rowHeight = this.Scaled(106);
            int rowGap = this.Scaled(6);
            return new System.Drawing.Rectangle(margin, this.Scaled(138), Math.Max(this.Scaled(480), this.Width - margin * 2), rowHeight * 2 + rowGap);
        }

        /// <summary>
        /// Row n starts n × (106 + 6) scaled below the rows' top, so at scale 1 row 1 begins 112
        /// pixels lower than row 0.
        /// </summary>
        private System.Drawing.Rectangle RowBounds(int index)
        {
            System.Drawing.Rectangle rows = this.RowsBounds();
            int rowHeight = this.Scaled(106);
            int rowGap = this.Scaled(6);
            return new System.Drawing.Rectangle(rows.Left, rows.Top + index * (rowHeight + rowGap), rows.Width, rowHeight);
        }

        /// <summary>
        /// The language row is row 0, the same rectangle PaintRow draws for index 0.
        /// </summary>
        private System.Drawing.Rectangle LanguageRowBounds(System.Drawing.Rectangle rows)
        {
            return this.RowBounds(0);
        }

        /// <summary>
        /// A 42-square button 18 and 15 list-scaled from the top-left corner, on the language page
        /// only.
        /// </summary>
        private System.Drawing.Rectangle BackButtonBounds()
        {
            return new System.Drawing.Rectangle(this.ListScaled(18), this.ListScaled(15), this.ListScaled(42), this.ListScaled(42));
        }

        /// <summary>
        /// List area below the title: 18 margins and a top of 82 list-scaled. Width is at least 420
        /// and height at least 280 list-scaled, so on a very small control it can extend past the
        /// edges.
        /// </summary>
        private System.Drawing.Rectangle LanguageListBounds()
        {
            int margin = this.ListScaled(18);
            int top = this.ListScaled(82);
            return new System.Drawing.Rectangle(margin, top, Math.Max(this.ListScaled(420), this.Width - margin * 2), Math.Max(this.ListScaled(280), this.Height - top - this.ListScaled(16)));
        }

        /// <summary>
        /// Two columns once the list is at least 720 list-scaled wide, otherwise one.
        /// </summary>
        private int ColumnCount(System.Drawing.Rectangle listBounds)
        {
            if (listBounds.Width >= this.ListScaled(720))
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Ceiling division of the language count by the column count; for example, 7 languages in
        /// 2 columns gives (7+1)/2 = 4 rows, so the second column has 3.
        /// </summary>
        private int RowsPerColumn(int columns)
        {
            return (Localization.Languages.Count + columns - 1) / columns;
        }

        /// <summary>
        /// Places items column by column: index / rows picks the column and index % rows the row.
        /// With 4 rows, index 5 is column 1, row 1. Items are 52 list-scaled tall below an 8
        /// list-scaled top padding, shifted up by languageScroll.
        /// </summary>
        private System.Drawing.Rectangle LanguageItemBounds(System.Drawing.Rectangle listBounds, int index)
        {
            int columns = this.ColumnCount(listBounds);
            int rows = this.RowsPerColumn(columns);
            int gap = this.ListScaled(14);
            int columnWidth = (listBounds.Width - gap * (columns - 1)) / columns;
            int column = index / rows;
            int row = index % rows;
            int itemHeight = this.ListScaled(52);
            return new System.Drawing.Rectangle(listBounds.Left + column * (columnWidth + gap), listBounds.Top + this.ListScaled(8) + row * itemHeight - this.languageScroll, columnWidth, itemHeight);
        }

        /// <summary>
        /// The content is an 8 list-scaled padding above and below the rows, plus each 52
        /// list-scaled row. At scale 1, 8 rows in a 300-high list give 432 − 300 = 132 of scroll;
        /// content that fits gives 0.
        /// </summary>
        private int MaxScroll(System.Drawing.Rectangle listBounds)
        {
            int columns = this.ColumnCount(listBounds);
            int rows = this.RowsPerColumn(columns);
            int contentHeight = this.ListScaled(16) + rows * this.ListScaled(52);
            return Math.Max(0, contentHeight - listBounds.Height);
        }

        /// <summary>
        /// The settings card sits 76 scaled below the rows, leaving room for its title drawn 43
        /// above it. It is 208 scaled tall and at least 500 scaled wide.
        /// </summary>
        private System.Drawing.Rectangle SettingsCardBounds()
        {
            System.Drawing.Rectangle rows = this.RowsBounds();
            int margin = this.Scaled(29);
            return new System.Drawing.Rectangle(margin, rows.Bottom + this.Scaled(76), Math.Max(this.Scaled(500), this.Width - margin * 2), this.Scaled(208));
        }

        /// <summary>
        /// Left part of the card: inset 32 scaled from the card and from the divider, 26 from the
        /// top, and 52 shorter than the card; it is never narrower than 180 scaled.
        /// </summary>
        private System.Drawing.Rectangle BrightnessSectionBounds()
        {
            System.Drawing.Rectangle card = this.SettingsCardBounds();
            int dividerX = card.Left + card.Width * 45 / 100;
            return new System.Drawing.Rectangle(card.Left + this.Scaled(32), card.Top + this.Scaled(26), Math.Max(this.Scaled(180), dividerX - card.Left - this.Scaled(64)), card.Height - this.Scaled(52));
        }

        /// <summary>
        /// Track 9 scaled tall and 91 scaled below the section top. It starts 68 in, after the
        /// small sun, and is the section width less 190, never below 100 scaled, leaving room for
        /// the value text and the large sun.
        /// </summary>
        private System.Drawing.Rectangle SliderBounds(System.Drawing.Rectangle section)
        {
            return new System.Drawing.Rectangle(section.Left + this.Scaled(68), section.Top + this.Scaled(91), Math.Max(this.Scaled(100), section.Width - this.Scaled(190)), this.Scaled(9));
        }

        /// <summary>
        /// Right part of the card, starting 32 scaled after the divider and running from 26 below
        /// the card top down to the card's bottom edge; it is never narrower than 270 scaled.
        /// </summary>
        private System.Drawing.Rectangle SizeSectionBounds()
        {
            System.Drawing.Rectangle card = this.SettingsCardBounds();
            int dividerX = card.Left + card.Width * 45 / 100;
            return new System.Drawing.Rectangle(dividerX + this.Scaled(32), card.Top + this.Scaled(26), Math.Max(this.Scaled(270), card.Right - dividerX - this.Scaled(64)), card.Height - this.Scaled(26));
        }

        /// <summary>
        /// The apply button is 128 by 46 scaled, 14 in from the section's right edge. Since the
        /// section reaches the card bottom, the button ends 12 scaled above the card bottom.
        /// </summary>
        private System.Drawing.Rectangle ApplyButtonBounds(System.Drawing.Rectangle section)
        {
            return new System.Drawing.Rectangle(section.Right - this.Scaled(142), section.Bottom - this.Scaled(58), this.Scaled(128), this.Scaled(46));
        }

        /// <summary>
        /// Sits 12 scaled below the settings card. It is half the inner width, held between 300 and
        /// 668 scaled, and 73 scaled tall.
        /// </summary>
        private System.Drawing.Rectangle ResetButtonBounds()
        {
            System.Drawing.Rectangle card = this.SettingsCardBounds();
            int margin = this.Scaled(29);
            return new System.Drawing.Rectangle(margin, card.Bottom + this.Scaled(12), Math.Min(this.Scaled(668), Math.Max(this.Scaled(300), (this.Width - margin * 2) / 2)), this.Scaled(73));
        }

        /// <summary>
        /// Shows or hides both value-holding inputs together.
        /// </summary>
        private void SetInputsVisible(bool visible)
        {
            this.widthInput.Visible = visible;
            this.heightInput.Visible = visible;
        }

        /// <summary>
        /// Main-page scale: the smaller of Width/1400 and Height/960, held between 0.56 and 1. A
        /// 700×480 control gives 0.5, which is raised to 0.56; 1400×960 or larger gives 1.
        /// </summary>
        private float MainScale
        {
            get
            {
                return Math.Max(0.56f, Math.Min(1f, Math.Min(this.Width / 1400f, this.Height / 960f)));
            }
        }

        /// <summary>
        /// Scales a design size for the main page and rounds it. The result is never below 1, so no
        /// shape or stroke collapses to zero; at scale 0.56, 29 becomes 16.
        /// </summary>
        private int Scaled(int value)
        {
            return Math.Max(1, (int)Math.Round(value * this.MainScale));
        }

        /// <summary>
        /// Language-page scale: the smaller of Width/1146 and Height/710, held between 0.78 and
        /// 1.1, so the list can grow a little past its design size where the main page cannot.
        /// </summary>
        private float ListScale
        {
            get
            {
                return Math.Max(0.78f, Math.Min(1.1f, Math.Min(this.Width / 1146f, this.Height / 710f)));
            }
        }

        /// <summary>
        /// Same rounding and 1-pixel floor as Scaled, but using ListScale; all language-page layout
        /// goes through it.
        /// </summary>
        private int ListScaled(int value)
        {
            return Math.Max(1, (int)Math.Round(value * this.ListScale));
        }

        /// <summary>
        /// Takes focus when the pointer enters, so wheel messages come to this control and the
        /// language list scrolls without a click first.
        /// </summary>
        private void OnMouseEntered(object sender, System.EventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Keeps the hidden inputs placed for the new size.
        /// </summary>
        private void OnResized(object sender, System.EventArgs e)
        {
            this.UpdateLayout();
        }
    }
}
