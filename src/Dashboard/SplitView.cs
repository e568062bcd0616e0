/*
 * Hosts two panels side by side: a fixed-ratio strip on the left and a content area that fills the
 * rest of the width. Events from both panels are re-raised to subscribers, who register through
 * the Add and Remove methods. Layout is recomputed on construction and on every resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dashboard
{
    internal sealed class SplitView : UserControl
    {
        /// <summary>
        /// Each handler field stays null until something subscribes, which is why every raise below
        /// checks for null first.
        /// </summary>
        Action itemChosen;
        Action itemSelected;
        Action itemActivated;
        Action<MenuItem> menuItemChosen;
        Action viewportChanged;
        readonly DashboardPanel dashboardPanel = new DashboardPanel();
        readonly DashboardPanel2 contentPanel = new DashboardPanel2();
        public void AddItemChosen(Action handler) { itemChosen += handler; }
        public void RemoveItemChosen(Action handler) { itemChosen -= handler; }
        public void AddItemSelected(Action handler) { itemSelected += handler; }
        public void RemoveItemSelected(Action handler) { itemSelected -= handler; }
        public void AddItemActivated(Action handler) { itemActivated += handler; }
        public void RemoveItemActivated(Action handler) { itemActivated -= handler; }
        public void AddMenuItemChosen(Action<MenuItem> handler) { menuItemChosen += handler; }
        public void RemoveMenuItemChosen(Action<MenuItem> handler) { menuItemChosen -= handler; }
        public void AddViewportChanged(Action handler) { viewportChanged += handler; }
        public void RemoveViewportChanged(Action handler) { viewportChanged -= handler; }
        public SplitView() {
            BackColor = Color.FromArgb(4,9,24);
            // The confirm event from the content panel and the home click from the left panel both
            // raise itemChosen.
            contentPanel.AddConfirmed(delegate(){ if(itemChosen!=null)itemChosen(); });
            // The size argument is dropped, so subscribers get only the notification and must read
            // any new size themselves.
            contentPanel.AddConfirmed(delegate(Size s){ if(viewportChanged!=null)viewportChanged(); });
            Controls.Add(contentPanel);
            dashboardPanel.HomeClicked += delegate(){ if(itemChosen!=null)itemChosen(); };
            dashboardPanel.PageChanged += delegate(){ if(itemSelected!=null)itemSelected(); };
            dashboardPanel.Closing += delegate(){ if(itemActivated!=null)itemActivated(); };
            dashboardPanel.MenuItemClicked += delegate(MenuItem x){ if(menuItemChosen!=null)menuItemChosen(x); };
            Controls.Add(dashboardPanel);
            dashboardPanel.BringToFront();
            Resize += delegate(object sender, EventArgs e){ Layout2(); };
            // Runs once here so both panels have bounds before any Resize event fires.
            Layout2();
        }
        public void RedrawPanels() { dashboardPanel.Invalidate(); contentPanel.RefreshLayout(); }
        void Layout2() {
            // The left width scales with the control's width, for example 1488 gives 138, but it
            // never drops below 70, so 744 gives 69 and is raised to 70.
            int left = (int)Math.Round(69*Width/744.0);
            if(left<70) left=70;
            dashboardPanel.Location = new Point(0,0);
            dashboardPanel.Size = new Size(left, Height);
            contentPanel.Location = new Point(left,0);
            // If Width is less than left, for example 50 against 70, the content width is held at
            // 1 rather than going negative.
            contentPanel.Size=new Size(Math.Max(1,Width-left), Math.Max(1,Height));
        }
    }
}
