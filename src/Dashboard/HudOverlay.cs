/*
 * Draws a see-through heads-up overlay around a fixed vehicle arrow and keeps up to five child
 * markers placed at nearby waypoints. A Windows Forms timer calls RefreshView every 250 ms, and
 * the zoom buttons call it too. RefreshView first moves the markers using the latest fresh fix,
 * then invalidates so that OnPaint redraws the panels. OnPaint reads the waypoint list and the fix
 * again on each pass and picks one of four screens: no waypoints, no fix, no nearest result, or
 * the full HUD. Mouse hit-testing lets clicks through everywhere except over the five round
 * buttons. The shared state is mapScale, which the zoom clicks change and UpdateMarkers reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Resources;

namespace Dashboard {
    internal sealed class HudOverlay : Control {
        /// <summary>
        /// Windows Forms timer, so each Tick runs on the UI thread and may touch the markers and
        /// call Invalidate directly. It is disposed in Dispose.
        /// </summary>
        private readonly Timer refreshTimer = new Timer();
        /// <summary>
        /// Pool of marker controls made once in the constructor and reused on every refresh;
        /// markers with no waypoint are hidden, never removed.
        /// </summary>
        private readonly List<VehicleMarker> markers = new List<VehicleMarker>();
        /// <summary>
        /// Screen pixels per world unit of offset between the fix and a waypoint. With 0.075, a
        /// waypoint 400 units away on X is drawn 30 px from the arrow. The zoom buttons keep it
        /// between 0.03 and 0.22.
        /// </summary>
        private double mapScale = 0.075;

        public HudOverlay() {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Five markers, the same count OnPaint asks FindNearest for; UpdateMarkers uses
            // markers.Count, so a change here changes how many waypoints get markers.
            for (int i = 0; i < 5; i++) {
                VehicleMarker marker = new VehicleMarker();
                marker.Visible = false;
                markers.Add(marker);
                this.Controls.Add(marker);
            }

            // Four refreshes a second, which repositions the markers and repaints even when nobody
            // clicks.
            this.refreshTimer.Interval = 250;
            this.refreshTimer.Tick += this.OnRefreshTimerTick;
            this.refreshTimer.Start();
        }

        protected override CreateParams CreateParams {
            get {
                CreateParams parameters = base.CreateParams;
                // Adds WS_EX_TRANSPARENT to the window's extended style, so windows beneath are
                // painted first and show through the parts this control leaves unpainted.
                parameters.ExStyle |= 0x00000020;
                return parameters;
            }
        }

        /// <summary>
        /// The order matters: markers are moved before the repaint is queued, so the panels and the
        /// marker positions come from the same refresh.
        /// </summary>
        public void RefreshView() {
            this.UpdateMarkers();
            this.Invalidate();
        }

        /// <summary>
        /// Left empty so no background is erased, which keeps the area behind the HUD visible
        /// between the drawn shapes.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        protected override void WndProc(ref Message m) {
            // 0x0084 is WM_NCHITTEST. Outside the button rectangles the message returns
            // HTTRANSPARENT (-1), so the mouse goes to the window underneath. Over a button, base
            // handling runs and OnMouseClick receives the click.
            if (m.Msg == 0x0084) {
                Point cursor = this.PointToClient(Cursor.Position);
                if (!IsOverButton(cursor)) {
                    m.Result = new IntPtr(-1);
                    return;
                }
            }

            base.WndProc(ref m);
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            if (ZoomInButtonRect().Contains(e.Location)) {
                // Each zoom-in multiplies by 1.22 and caps at 0.22. From 0.075 the steps are
                // 0.0915, 0.1116, 0.1362, 0.1662, 0.2027, and then 0.22.
                mapScale = Math.Min(0.22, mapScale * 1.22);
                this.RefreshView();
            } else if (ZoomOutButtonRect().Contains(e.Location)) {
                // Zoom-out divides by 1.22 with a floor of 0.03. From 0.075 the steps are 0.0615,
                // 0.0504, 0.0413, 0.0339, and then 0.03.
                mapScale = Math.Max(0.03, mapScale / 1.22);
                this.RefreshView();
            }

            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Waypoints, the fix and the nearest list are read again on every paint, not taken
            // from UpdateMarkers, so the panels show the state at paint time.
            List<Waypoint> waypoints = WaypointRepository.GetWaypoints();
            PositionFix fix;
            bool hasFix = UdpFeedListener.TryGetFreshFix(out fix);
            // With no fresh fix no search runs, and an empty list stands in so that nearest
            // becomes null.
            List<NearbyResult> nearby = hasFix ? WaypointRepository.FindNearest(fix, 5) : new List<NearbyResult>();
            NearbyResult nearest = nearby.Count > 0 ? nearby[0] : null;

            // Checked first, so an empty waypoint list shows its card even while a fix is present.
            // The card shows the waypoint file path as its detail line.
            if (waypoints.Count == 0) {
                string status = Localization.Translate(Resources.StringTable.GetCachedString272(), Resources.StringTable.GetCachedString273());
                this.DrawTopBar(graphics, status);
                this.DrawMessageCard(graphics, status, Localization.Translate(Resources.StringTable.GetCachedString270(), Resources.StringTable.GetCachedString271()), WaypointRepository.GetWaypointFilePath());
                return;
            }

            // Waypoints exist but there is no fresh fix. The top bar gets this status in the
            // warning colour, since it differs from the normal-path string.
            if (!hasFix) {
                string status = Localization.Translate(Resources.StringTable.GetCachedString124(), Resources.StringTable.GetCachedString125());
                this.DrawTopBar(graphics, status);
                this.DrawMessageCard(graphics, status, Localization.Translate(Resources.StringTable.GetCachedString265(), Resources.StringTable.GetCachedString266()), Resources.StringTable.GetCachedString308());
                return;
            }

            // A fix and waypoints exist, but FindNearest returned nothing.
            if (nearest == null) {
                string status = Localization.Translate(Resources.StringTable.GetCachedString272(), Resources.StringTable.GetCachedString273());
                this.DrawTopBar(graphics, status);
                this.DrawMessageCard(graphics, status, Localization.Translate(Resources.StringTable.GetCachedString309(), Resources.StringTable.GetCachedString310()), WaypointRepository.GetWaypointFilePath());
                return;
            }

            // Only this path passes StringTable string 311, and DrawTopBar compares against that
            // same string to choose the green status colour.
            this.DrawTopBar(graphics, Resources.StringTable.GetCachedString311());
            this.DrawVehicleArrow(graphics);
            this.DrawSpeedPanel(graphics, nearest);
            this.DrawTargetBanner(graphics, nearest);
            this.DrawBottomButtons(graphics);
        }

        /// <summary>
        /// Projects each of the nearest waypoints to a screen point relative to the arrow anchor,
        /// using mapScale, and clamps it inside the HUD margins. Markers without a waypoint, or all
        /// markers when there is no fix, are hidden.
        /// </summary>
        private void UpdateMarkers() {
            PositionFix fix;
            bool hasFix = UdpFeedListener.TryGetFreshFix(out fix);
            // Asks for as many results as there are markers, so nearby.Count never needs to be
            // larger than the pool.
            List<NearbyResult> nearby = hasFix ? WaypointRepository.FindNearest(fix, markers.Count) : new List<NearbyResult>();
            Point anchor = GetVehicleAnchor();

            for (int i = 0; i < markers.Count; i++) {
                VehicleMarker marker = markers[i];
                // The hasFix test also covers the case of an empty list, so no marker stays
                // visible once the fix goes stale.
                if (i >= nearby.Count || !hasFix) {
                    marker.Visible = false;
                    continue;
                }

                Waypoint target = nearby[i].Target;
                double offsetX = target.PositionX - fix.PosX;
                double offsetZ = target.PositionZ - fix.PosZ;
                // World X goes to screen X and world Z goes to screen Y, both offset from the
                // anchor. Example: offsetZ of -800 at a scale of 0.075 gives a top 60 px above the
                // anchor.
                int left = anchor.X + (int)Math.Round(offsetX * mapScale);
                int top = anchor.Y + (int)Math.Round(offsetZ * mapScale);
                int margin = 60;
                // Math.Max is applied last, so on a control narrower than 120 px the 60 px margin
                // wins. Vertically, markers stay between 70 px from the top and 96 px from the
                // bottom, clear of the top bar and the banner.
                left = Math.Max(margin, Math.Min(Width - margin, left));
                top = Math.Max(70, Math.Min(Height - 96, top));

                marker.SetNumber(target.SpeedLimit);
                // The first result, which OnPaint also treats as the nearest, is highlighted.
                marker.SetHighlighted(i == 0);
                // Centres the marker on the point horizontally. With the marker's 62 px height,
                // its bottom edge lands 10 px below the point and the pointer tip 6 px below it.
                marker.Location = new Point(left - marker.Width / 2, top - marker.Height + 10);
                marker.Visible = true;
                marker.BringToFront();
            }
        }

        private void DrawTopBar(Graphics graphics, string status) {
            DrawRoundButton(graphics, MenuButtonRect(), 0);
            DrawRoundButton(graphics, SearchButtonRect(), 1);
            Rectangle bar = new Rectangle(154, 28, 224, 38);
            // Green only when the status is the exact string used on the full-HUD path; every
            // other status is amber.
            Color statusColor = status == Resources.StringTable.GetCachedString311()
                ? Color.FromArgb(34, 197, 94)
                : Color.FromArgb(245, 158, 11);

            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(bar, 19)) {
                using (SolidBrush background = new SolidBrush(Color.FromArgb(218, 13, 18, 21))) {
                    graphics.FillPath(background, path);
                }
            }

            using (Font statusFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 12.5f)) {
                using (SolidBrush statusBrush = new SolidBrush(statusColor)) {
                    graphics.DrawString(status, statusFont, statusBrush, bar.Left + 16, bar.Top + 9);
                }
            }

            using (Font labelFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 13))
            using (SolidBrush labelBrush = new SolidBrush(Color.White)) {
                graphics.DrawString(Resources.StringTable.GetCachedString312(), labelFont, labelBrush, bar.Left + 126, bar.Top + 9);
            }
        }

        private void DrawSpeedPanel(Graphics graphics, NearbyResult result) {
            // Tied to the right edge, but never left of x=520, so on narrow controls the panel can
            // run past the right edge instead of overlapping the centre.
            int left = Math.Max(Width - 128, 520);
            int top = 74;
            // A speed limit of zero or below is shown as 50 on the sign. The banner instead leaves
            // out the limit in that case.
            int limit = result.Target.SpeedLimit > 0 ? result.Target.SpeedLimit : 50;
            Color accent = GetDistanceColor(result.Distance);

            Rectangle badge = new Rectangle(left, top, 78, 78);
            using (SolidBrush badgeBrush = new SolidBrush(Color.FromArgb(238, 246, 246, 246))) {
                graphics.FillEllipse(badgeBrush, badge);
            }
            using (Font badgeFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 27))
            using (SolidBrush badgeText = new SolidBrush(Color.FromArgb(22, 22, 24)))
            using (StringFormat badgeFormat = GraphicsHelpers.CenteredStringFormat()) {
                graphics.DrawString(Resources.StringTable.GetCachedString131(), badgeFont, badgeText, badge, badgeFormat);
            }

            Rectangle sign = new Rectangle(left - 6, top + 92, 92, 92);
            using (SolidBrush signBrush = new SolidBrush(Color.FromArgb(246, 249, 250))) {
                graphics.FillEllipse(signBrush, sign);
            }
            using (Pen signRing = new Pen(Color.FromArgb(226, 25, 35), 7)) {
                graphics.DrawEllipse(signRing, sign.Left + 4, sign.Top + 4, sign.Width - 8, sign.Height - 8);
            }
            using (Font signFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 30))
            using (SolidBrush signText = new SolidBrush(Color.FromArgb(18, 18, 20)))
            using (StringFormat signFormat = GraphicsHelpers.CenteredStringFormat()) {
                graphics.DrawString(limit.ToString(CultureInfo.InvariantCulture), signFont, signText, sign, signFormat);
            }

            int lineX = left + 92;
            // A vertical line in the distance colour runs from the badge down to 112 px above the
            // bottom, with a dot at its top.
            using (Pen linePen = new Pen(Color.FromArgb(232, accent), 5)) {
                linePen.StartCap = LineCap.Round;
                linePen.EndCap = LineCap.Round;
                graphics.DrawLine(linePen, lineX, top + 4, lineX, Height - 112);
            }
            using (SolidBrush dotBrush = new SolidBrush(accent)) {
                graphics.FillEllipse(dotBrush, lineX - 9, top - 1, 18, 18);
            }

            Rectangle distanceBox = new Rectangle(left - 4, top + 188, 96, 34);
            using (GraphicsPath distancePath = GraphicsHelpers.RoundedRectPath(distanceBox, 17)) {
                using (SolidBrush distanceBrush = new SolidBrush(Color.FromArgb(235, 242, 242, 242))) {
                    graphics.FillPath(distanceBrush, distancePath);
                }
            }
            using (Font distanceFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 13))
            using (SolidBrush distanceText = new SolidBrush(Color.FromArgb(26, 26, 28)))
            using (StringFormat distanceFormat = GraphicsHelpers.CenteredStringFormat()) {
                graphics.DrawString(FormatDistance(result.Distance), distanceFont, distanceText, distanceBox, distanceFormat);
            }
        }

        private void DrawTargetBanner(Graphics graphics, NearbyResult result) {
            // Banner width is Width-420 clamped to 300..520. Example: Width 800 gives 380, and
            // Width 1000 gives 520.
            int width = Math.Min(520, Math.Max(300, Width - 420));
            Rectangle banner = new Rectangle((Width - width) / 2, Height - 72, width, 42);
            Color accent = GetDistanceColor(result.Distance);

            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(banner, 21)) {
                using (SolidBrush background = new SolidBrush(Color.FromArgb(238, accent))) {
                    graphics.FillPath(background, path);
                }
            }

            string text = result.Target.Name;
            // The limit text goes between two table strings and is added only for positive limits.
            if (result.Target.SpeedLimit > 0) {
                text += Resources.StringTable.GetCachedString313() + result.Target.SpeedLimit + Resources.StringTable.GetCachedString314();
            }

            using (Font font = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 14))
            using (SolidBrush textBrush = new SolidBrush(Color.White))
            using (StringFormat format = GraphicsHelpers.CenteredStringFormat()) {
                graphics.DrawString(text, font, textBrush, banner, format);
            }
        }

        private void DrawBottomButtons(Graphics graphics) {
            DrawRoundButton(graphics, ZoomOutButtonRect(), 2);
            DrawRoundButton(graphics, SoundButtonRect(), 3);
            Rectangle zoomIn = ZoomInButtonRect();

            using (SolidBrush background = new SolidBrush(Color.FromArgb(229, 30, 38))) {
                graphics.FillEllipse(background, zoomIn);
            }
            using (Pen plusPen = new Pen(Color.White, 5)) {
                plusPen.StartCap = LineCap.Round;
                plusPen.EndCap = LineCap.Round;
                graphics.DrawLine(plusPen, zoomIn.Left + 20, zoomIn.Top + zoomIn.Height / 2, zoomIn.Right - 20, zoomIn.Top + zoomIn.Height / 2);
                graphics.DrawLine(plusPen, zoomIn.Left + zoomIn.Width / 2, zoomIn.Top + 20, zoomIn.Left + zoomIn.Width / 2, zoomIn.Bottom - 20);
            }
        }

        private void DrawVehicleArrow(Graphics graphics) {
            Point anchor = GetVehicleAnchor();
            Point[] arrow = {
                new Point(anchor.X, anchor.Y - 18),
                new Point(anchor.X - 16, anchor.Y + 12),
                new Point(anchor.X, anchor.Y + 5),
                new Point(anchor.X + 16, anchor.Y + 12)
            };

            using (SolidBrush shadow = new SolidBrush(Color.FromArgb(100, 0, 0, 0))) {
                graphics.FillEllipse(shadow, anchor.X - 24, anchor.Y - 14, 48, 32);
            }
            using (SolidBrush fill = new SolidBrush(Color.White)) {
                graphics.FillPolygon(fill, arrow);
            }
            using (Pen outline = new Pen(Color.FromArgb(14, 156, 60), 5)) {
                graphics.DrawPolygon(outline, arrow);
            }
        }

        private void DrawMessageCard(Graphics graphics, string title, string subtitle, string detail) {
            // The card is up to 560 px wide, keeps 40 px on each side when the control is
            // narrower, and is centred horizontally at a fixed top of 132.
            Rectangle card = new Rectangle((Width - Math.Min(560, Width - 80)) / 2, 132, Math.Min(560, Width - 80), 238);

            using (GraphicsPath path = GraphicsHelpers.RoundedRectPath(card, 28)) {
                using (LinearGradientBrush background = new LinearGradientBrush(card, Color.FromArgb(222, 18, 22, 28), Color.FromArgb(206, 7, 11, 16), 90)) {
                    graphics.FillPath(background, path);
                }
            }

            using (Font titleFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString104(), 30))
            using (Font bodyFont = GraphicsHelpers.CreateFont(Resources.StringTable.GetCachedString29(), 14))
            using (SolidBrush titleBrush = new SolidBrush(Color.White))
            using (SolidBrush bodyBrush = new SolidBrush(Color.FromArgb(178, 190, 208)))
            using (StringFormat format = GraphicsHelpers.CenteredStringFormat()) {
                graphics.DrawString(title, titleFont, titleBrush, new Rectangle(card.Left + 32, card.Top + 54, card.Width - 64, 48), format);
                graphics.DrawString(subtitle, bodyFont, bodyBrush, new Rectangle(card.Left + 32, card.Top + 126, card.Width - 64, 28), format);
                graphics.DrawString(detail, bodyFont, bodyBrush, new Rectangle(card.Left + 32, card.Top + 160, card.Width - 64, 64), format);
            }
        }

        /// <summary>
        /// Bands with inclusive upper bounds: up to 300 is red, up to 1000 is yellow, above that is
        /// green. Both the speed panel and the banner use it.
        /// </summary>
        private Color GetDistanceColor(double distance) {
            if (distance <= 300) return Color.FromArgb(255, 69, 58);
            if (distance <= 1000) return Color.FromArgb(255, 204, 0);
            return Color.FromArgb(34, 197, 94);
        }

        private string FormatDistance(double distance) {
            // The unit is chosen from the unrounded value. Example: 1500 becomes 1.5 formatted
            // with string 156 plus suffix 155. 999.6 stays in the lower branch and rounds to 1000.
            if (distance >= 1000) {
                double kilometres = distance / 1000;
                return kilometres.ToString(Resources.StringTable.GetCachedString156(), CultureInfo.InvariantCulture) + Resources.StringTable.GetCachedString155();
            }
            return Math.Round(distance).ToString(Resources.StringTable.GetCachedString154(), CultureInfo.InvariantCulture) + Resources.StringTable.GetCachedString157();
        }

        /// <summary>
        /// The arrow and every marker offset are measured from this point: horizontal centre, 140
        /// px above the bottom.
        /// </summary>
        private Point GetVehicleAnchor() {
            return new Point(Width / 2, Height - 140);
        }

        /// <summary>
        /// Must list every rectangle that should take clicks, because WndProc makes all other
        /// points click-through.
        /// </summary>
        private bool IsOverButton(Point point) {
            return MenuButtonRect().Contains(point) || SearchButtonRect().Contains(point) || ZoomOutButtonRect().Contains(point) || SoundButtonRect().Contains(point) || ZoomInButtonRect().Contains(point);
        }

        private Rectangle MenuButtonRect() {
            return new Rectangle(22, 22, 50, 50);
        }

        private Rectangle SearchButtonRect() {
            return new Rectangle(84, 22, 50, 50);
        }

        private Rectangle ZoomOutButtonRect() {
            return new Rectangle(52, Height - 76, 48, 48);
        }

        private Rectangle SoundButtonRect() {
            return new Rectangle(116, Height - 76, 48, 48);
        }

        private Rectangle ZoomInButtonRect() {
            // Zoom-in is larger than the other buttons and sits at the bottom right, in the same
            // column as the speed panel's Width-128 left edge.
            return new Rectangle(Width - 128, Height - 94, 72, 72);
        }

        /// <summary>
        /// Draws a shadowed dark circle with a white icon. Icon 0 is three bars, 1 is a circle with
        /// a handle, 2 is two stacked diamonds, and any other value is a speaker with an arc.
        /// </summary>
        private void DrawRoundButton(Graphics graphics, Rectangle bounds, int icon) {
            using (SolidBrush shadow = new SolidBrush(Color.FromArgb(90, 0, 0, 0))) {
                graphics.FillEllipse(shadow, bounds.Left + 3, bounds.Top + 5, bounds.Width, bounds.Height);
            }
            using (SolidBrush background = new SolidBrush(Color.FromArgb(218, 20, 23, 26))) {
                graphics.FillEllipse(background, bounds);
            }
            using (Pen pen = new Pen(Color.White, 3)) {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                // The icon offsets are fixed pixel positions that fit a button of about 48-50 px;
                // larger bounds would leave the icon off-centre.
                if (icon == 0) {
                    graphics.DrawLine(pen, bounds.Left + 14, bounds.Top + 17, bounds.Right - 14, bounds.Top + 17);
                    graphics.DrawLine(pen, bounds.Left + 14, bounds.Top + 25, bounds.Right - 14, bounds.Top + 25);
                    graphics.DrawLine(pen, bounds.Left + 14, bounds.Top + 33, bounds.Right - 14, bounds.Top + 33);
                } else if (icon == 1) {
                    graphics.DrawEllipse(pen, bounds.Left + 14, bounds.Top + 13, 18, 18);
                    graphics.DrawLine(pen, bounds.Left + 30, bounds.Top + 30, bounds.Left + 38, bounds.Top + 38);
                } else if (icon == 2) {
                    Point[] upperLayer = {
                        new Point(bounds.Left + 15, bounds.Top + 20),
                        new Point(bounds.Left + 25, bounds.Top + 13),
                        new Point(bounds.Left + 35, bounds.Top + 20),
                        new Point(bounds.Left + 25, bounds.Top + 27)
                    };
                    Point[] lowerLayer = {
                        new Point(bounds.Left + 15, bounds.Top + 29),
                        new Point(bounds.Left + 25, bounds.Top + 22),
                        new Point(bounds.Left + 35, bounds.Top + 29),
                        new Point(bounds.Left + 25, bounds.Top + 36)
                    };
                    graphics.DrawPolygon(pen, upperLayer);
                    graphics.DrawPolygon(pen, lowerLayer);
                } else {
                    Point[] speaker = {
                        new Point(bounds.Left + 15, bounds.Top + 24),
                        new Point(bounds.Left + 22, bounds.Top + 24),
                        new Point(bounds.Left + 31, bounds.Top + 17),
                        new Point(bounds.Left + 31, bounds.Top + 35),
                        new Point(bounds.Left + 22, bounds.Top + 28),
                        new Point(bounds.Left + 15, bounds.Top + 28)
                    };
                    graphics.DrawPolygon(pen, speaker);
                    graphics.DrawArc(pen, bounds.Left + 28, bounds.Top + 18, 10, 16, -40, 80);
                }
            }
        }

        private void OnRefreshTimerTick(object sender, EventArgs e) {
            this.RefreshView();
        }

        /// <summary>
        /// Disposing the timer stops further ticks. The markers are child controls, so base.Dispose
        /// disposes them as well.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                this.refreshTimer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
