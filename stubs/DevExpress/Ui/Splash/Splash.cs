// Stand-in for XtraSplashScreen/XtraWaitForm (SplashScreenManager, SplashScreen, WaitForm, ProgressPanel, overlays): splash and wait forms shown on the UI thread, overlays as a covering panel.
using System.ComponentModel;
using DevExpress.Utils;

namespace DevExpress.XtraSplashScreen
{
    /// <summary>Base of splash forms; SendCommand reaches ProcessCommand.</summary>
    public class SplashScreen : Form
    {
        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Font = AppearanceObject.DefaultFont;
        }
        public virtual void ProcessCommand(Enum cmd, object arg) { }
    }

    public interface IOverlaySplashScreenHandle
    {
        void Close();
    }

    /// <summary>Draws a text in the middle of an overlay; a new Text shows at once.</summary>
    public class OverlayTextPainter
    {
        private string _text;
        internal event EventHandler Changed;
        public string Text { get => _text; set { _text = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Font Font { get; set; }
        public Color Color { get; set; } = Color.Black;
    }

    /// <summary>Shows splash/wait forms and overlays. Default is the manager of the form shown by ShowForm.</summary>
    public class SplashScreenManager : Component
    {
        private static readonly SplashScreenManager Idle = new();
        private static SplashScreenManager _active;
        private readonly Form _parent;
        private readonly Type _formType;
        private Form _form;

        public SplashScreenManager() { }
        /// <summary>
        /// The fade flags are ignored in this stub, so forms appear and vanish at once; DevExpress
        /// fades the splash form in and out when these flags are set.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type formType, bool useFadeIn, bool useFadeOut) { _parent = parentForm; _formType = formType; }
        /// <summary>
        /// ClosingDelay is stored but never read in this stub, while DevExpress waits that many
        /// milliseconds before it closes the form.
        /// </summary>
        public int ClosingDelay { get; set; }
        public static SplashScreenManager Default => _active ?? Idle;
        public bool IsSplashFormVisible => _form is { IsDisposed: false, Visible: true };

        public static void ShowForm(Type formType) => ShowForm(null, formType);
        public static void ShowForm(Form parentForm, Type formType)
        {
            CloseForm();
            var manager = new SplashScreenManager(parentForm, formType, false, false);
            manager.Show();
            _active = manager;
        }

        public static void CloseForm()
        {
            var m = _active;
            _active = null;
            m?.Close();
        }

        public void ShowWaitForm() { Show(); _active = this; }
        public void CloseWaitForm() { Close(); if (_active == this) _active = null; }

        private void Show()
        {
            if (_formType == null || IsSplashFormVisible) return;
            _form = (Form)Activator.CreateInstance(_formType);
            if (_parent != null && !_parent.IsDisposed && _parent.Visible) { _form.StartPosition = FormStartPosition.CenterParent; _form.Owner = _parent; }
            _form.Show();
            Repaint(_form);
        }

        private void Close()
        {
            if (_form == null) return;
            if (!_form.IsDisposed) _form.Close();
            _form.Dispose();
            _form = null;
        }

        /// <summary>Hands a command to the shown form's ProcessCommand.</summary>
        public void SendCommand(Enum cmd, object arg)
        {
            switch (_form)
            {
                case SplashScreen s when !s.IsDisposed: s.ProcessCommand(cmd, arg); Repaint(s); break;
                case XtraWaitForm.WaitForm w when !w.IsDisposed: w.ProcessCommand(cmd, arg); Repaint(w); break;
            }
        }

        /// <summary>
        /// Paints the form and each of its controls now: the UI thread stays busy while a splash is
        /// up, and a control is a window of its own that a form's Refresh leaves unpainted.
        /// </summary>
        private static void Repaint(Control control)
        {
            control.Refresh();
            foreach (Control child in control.Controls) Repaint(child);
        }

        public void SetWaitFormCaption(string caption) => (_form as XtraWaitForm.WaitForm)?.SetCaption(caption);
        public void SetWaitFormDescription(string description) => (_form as XtraWaitForm.WaitForm)?.SetDescription(description);

        public static IOverlaySplashScreenHandle ShowOverlayForm(Control owner) => new OverlayHandle(owner, null, 0);

        /// <summary>
        /// Only the painter and the startup delay are used here; the colours, opacity, fades, image
        /// size, skin and antialiasing arguments are ignored, while DevExpress applies them to its
        /// overlay.
        /// </summary>
        public static IOverlaySplashScreenHandle ShowOverlayForm(Control owner, object backColor, object foreColor, object opacity, object fadeIn, object fadeOut,
            object imageSize, OverlayTextPainter customPainter, object skinName, object antiAlias, int startupDelay) =>
            new OverlayHandle(owner, customPainter, startupDelay);

        public static void CloseOverlayForm(IOverlaySplashScreenHandle handle) => handle?.Close();

        /// <summary>A panel covering the owner with a wait text, shown after the startup delay.</summary>
        private sealed class OverlayHandle : IOverlaySplashScreenHandle
        {
            private readonly Control _owner;
            private readonly OverlayTextPainter _painter;
            private Panel _panel;
            private System.Windows.Forms.Timer _timer;
            private bool _closed;

            public OverlayHandle(Control owner, OverlayTextPainter painter, int delay)
            {
                _owner = owner;
                _painter = painter;
                if (owner == null || owner.IsDisposed) return;
                if (delay <= 0) Open();
                else
                {
                    _timer = new System.Windows.Forms.Timer { Interval = delay };
                    _timer.Tick += (_, _) => { _timer.Dispose(); _timer = null; if (!_closed) Open(); };
                    _timer.Start();
                }
            }

            private void Open()
            {
                if (_owner.IsDisposed) return;
                // The panel is opaque and shows only a text, unlike the DevExpress overlay, which
                // draws a translucent layer with an animated wait image over the owner.
                _panel = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(235, 235, 235), Cursor = Cursors.WaitCursor };
                _panel.Paint += (_, e) =>
                {
                    var text = string.IsNullOrEmpty(_painter?.Text) ? "Загрузка..." : _painter.Text;
                    TextRenderer.DrawText(e.Graphics, text, _painter?.Font ?? _owner.Font, _panel.ClientRectangle, _painter?.Color ?? Color.Black,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                };
                if (_painter != null) _painter.Changed += Repaint;
                // A tab control takes only pages: the panel then lies over it in its parent.
                var host = _owner is TabControl && _owner.Parent != null ? _owner.Parent : _owner;
                if (host != _owner) { _panel.Dock = DockStyle.None; _panel.Bounds = _owner.Bounds; _panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; }
                host.Controls.Add(_panel);
                _panel.BringToFront();
                _panel.Refresh();
            }

            private void Repaint(object s, EventArgs e) { if (_panel is { IsDisposed: false }) _panel.Refresh(); }

            public void Close()
            {
                _closed = true;
                _timer?.Dispose();
                if (_painter != null) _painter.Changed -= Repaint;
                if (_panel == null) return;
                _panel.Parent?.Controls.Remove(_panel);
                _panel.Dispose();
                _panel = null;
            }
        }
    }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>Base of wait forms: caption/description setters and ProcessCommand.</summary>
    public class WaitForm : Form
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Font = AppearanceObject.DefaultFont;
        }
        public virtual void SetCaption(string caption) { }
        public virtual void SetDescription(string description) { }
        public virtual void ProcessCommand(Enum cmd, object arg) { }
    }

    /// <summary>A marquee bar with a caption and a description line.</summary>
    public class ProgressPanel : Control
    {
        private readonly Label _caption = new() { Dock = DockStyle.Top, AutoSize = false, Height = 18 };
        private readonly Label _description = new() { Dock = DockStyle.Top, AutoSize = false, Height = 16 };
        private readonly ProgressBar _bar = new() { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 10 };

        public ProgressPanel()
        {
            Controls.Add(_description);
            Controls.Add(_caption);
            Controls.Add(_bar);
            Size = new Size(246, 66);
        }
        public AppearanceObject Appearance { get; } = new();
        public AppearanceObject AppearanceCaption { get; } = new();
        public AppearanceObject AppearanceDescription { get; } = new();
        public string Caption { get => _caption.Text; set => _caption.Text = value; }
        public string Description { get => _description.Text; set => _description.Text = value; }
        public bool ShowCaption { get => _caption.Visible; set => _caption.Visible = value; }
        public bool ShowDescription { get => _description.Visible; set => _description.Visible = value; }
        /// <summary>
        /// AutoHeight and ImageHorzOffset are stored but have no effect in this stub, which draws a
        /// marquee bar where DevExpress draws its wait animation.
        /// </summary>
        public bool AutoHeight { get; set; }
        public int ImageHorzOffset { get; set; }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (AppearanceCaption.Font != null) _caption.Font = AppearanceCaption.Font;
            if (AppearanceDescription.Font != null) _description.Font = AppearanceDescription.Font;
            // Only the back colour of Appearance is applied here, while DevExpress also uses its
            // fore colour and font.
            if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor;
        }
    }
}
