// Stand-in for XtraBars.Alerter (AlertControl, AlertButton): a small pop-up window at the bottom-right of the screen with caption, text, image and buttons.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.XtraBars.Alerter
{
    public class AlertButton
    {
        public AlertButton() { }
        public AlertButton(Image image) { Image = image; }
        public Image Image { get; set; }
        public string Hint { get; set; }
        public string Name { get; set; }
    }

    public class AlertButtonCollection : Collection<AlertButton> { }

    public class AlertClickEventArgs : EventArgs
    {
        public AlertClickEventArgs(AlertForm form) { AlertForm = form; }
        public AlertForm AlertForm { get; }
    }
    public delegate void AlertClickEventHandler(object sender, AlertClickEventArgs e);

    public class AlertButtonClickEventArgs : EventArgs
    {
        public AlertButtonClickEventArgs(AlertButton button, AlertForm form) { Button = button; AlertForm = form; }
        public AlertButton Button { get; }
        public string ButtonName => Button?.Name;
        public AlertForm AlertForm { get; }
    }
    public delegate void AlertButtonClickEventHandler(object sender, AlertButtonClickEventArgs e);

    /// <summary>The pop-up window of one alert.</summary>
    public class AlertForm : Form
    {
        internal AlertForm(AlertControl owner, string caption, string text, Image image)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false; TopMost = true; StartPosition = FormStartPosition.Manual;
            Text = caption ?? ""; Size = new Size(340, 130);
            var pic = new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.CenterImage, Dock = DockStyle.Left, Width = 48, Cursor = Cursors.Hand };
            var label = new Label { Text = text ?? "", Dock = DockStyle.Fill, Padding = new Padding(4), Cursor = Cursors.Hand };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30, FlowDirection = FlowDirection.RightToLeft };
            var tips = new ToolTip();
            foreach (var b in owner.Buttons)
            {
                var btn = new Button { Image = b.Image, Text = b.Image == null ? b.Hint ?? b.Name : "", Size = new Size(28, 24) };
                tips.SetToolTip(btn, b.Hint);
                var button = b;
                btn.Click += (_, _) => owner.RaiseButtonClick(button, this);
                buttons.Controls.Add(btn);
            }
            Controls.Add(label); Controls.Add(pic); Controls.Add(buttons);
            EventHandler click = (_, _) => owner.RaiseAlertClick(this);
            label.Click += click; pic.Click += click;
            var area = Screen.PrimaryScreen.WorkingArea;
            var open = Application.OpenForms.OfType<AlertForm>().Count(f => f != this);
            Location = new Point(area.Right - Width - 8, area.Bottom - (Height + 8) * (open + 1));
            if (owner.AutoFormDelay > 0)
            {
                var timer = new System.Windows.Forms.Timer { Interval = owner.AutoFormDelay };
                // Checked only once: if the cursor is over the window when the delay ends, it
                // stays open until closed by hand, while DevExpress closes it after the cursor
                // leaves.
                timer.Tick += (_, _) => { timer.Dispose(); if (!IsDisposed && !Bounds.Contains(Cursor.Position)) Close(); };
                timer.Start();
            }
        }
        protected override bool ShowWithoutActivation => true;
    }

    /// <summary>Shows alert windows; AlertClick on a click on the text/image, ButtonClick on its buttons.</summary>
    public class AlertControl : Component
    {
        public AlertControl() { }
        public AlertControl(IContainer container) { container?.Add(this); }
        /// <summary>
        /// Both flags are only stored: the window built here never shows a pin or close button,
        /// while in DevExpress they show those buttons on the alert window.
        /// </summary>
        public bool ShowPinButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public int AutoFormDelay { get; set; } = 7000;
        public AlertButtonCollection Buttons { get; } = new();
        public event AlertClickEventHandler AlertClick;
        public event AlertButtonClickEventHandler ButtonClick;

        internal void RaiseAlertClick(AlertForm f) => AlertClick?.Invoke(this, new AlertClickEventArgs(f));
        internal void RaiseButtonClick(AlertButton b, AlertForm f) => ButtonClick?.Invoke(this, new AlertButtonClickEventArgs(b, f));

        public void Show(Form owner, string caption, string text) => Show(owner, caption, text, null);
        public void Show(Form owner, string caption, string text, Image image)
        {
            var form = new AlertForm(this, caption, text, image);
            if (owner != null && !owner.IsDisposed) form.Owner = owner;
            form.Show();
        }
    }
}
