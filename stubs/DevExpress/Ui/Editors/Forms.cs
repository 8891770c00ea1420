// Stand-in for XtraForm, XtraUserControl, XtraMessageBox, XtraInputBox, XtraOpenFileDialog, WindowsFormsSettings and DXErrorProvider, over System.Windows.Forms.
using System.ComponentModel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class FormIconOptions
    {
        private readonly Form _form;
        internal FormIconOptions(Form form) { _form = form; }
        public Icon Icon { get => _form.Icon; set => _form.Icon = value; }
        /// <summary>
        /// This image is only stored and is never applied to the form. In DevExpress this image is
        /// used as the form's icon.
        /// </summary>
        public Image Image { get; set; }
        public bool ShowIcon { get => _form.ShowIcon; set => _form.ShowIcon = value; }
    }

    /// <summary>The program's form base: a Form whose font is AppearanceObject.DefaultFont (the zoom).</summary>
    public class XtraForm : Form
    {
        public XtraForm()
        {
            Font = AppearanceObject.DefaultFont;
            IconOptions = new FormIconOptions(this);
        }
        public FormIconOptions IconOptions { get; }

        /// <summary>A Text set after the form is closed and disposed is kept without an error, as on .NET (Mono's MDI window manager throws on it).</summary>
        protected override void OnTextChanged(EventArgs e) { if (!IsDisposed) base.OnTextChanged(e); }
    }

    /// <summary>The program's user-control base: a UserControl in AppearanceObject.DefaultFont.</summary>
    public class XtraUserControl : UserControl
    {
        public XtraUserControl() { Font = AppearanceObject.DefaultFont; }
    }

    /// <summary>Message boxes (System.Windows.Forms.MessageBox).</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
    }

    public class XtraInputBoxArgs
    {
        public string Caption { get; set; }
        public string Prompt { get; set; }
        public object DefaultResponse { get; set; }
        public int DefaultButtonIndex { get; set; }
        public BaseEdit Editor { get; set; }
        public IWin32Window Owner { get; set; }
    }

    /// <summary>A small dialog with a prompt, an editor (the given one, or a text box) and OK/Cancel; returns the editor's value, or null on cancel.</summary>
    public static class XtraInputBox
    {
        public static string Show(string prompt, string title, string defaultResponse) =>
            Show(new XtraInputBoxArgs { Prompt = prompt, Caption = title, DefaultResponse = defaultResponse }) as string;

        public static object Show(XtraInputBoxArgs args)
        {
            var editor = args.Editor ?? new TextEdit();
            if (args.DefaultResponse != null) editor.EditValue = args.DefaultResponse;
            using var form = new XtraForm
            {
                Text = args.Caption ?? "", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false,
                StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(380, 130), ShowInTaskbar = false,
            };
            var prompt = new Label { Text = args.Prompt ?? "", Location = new Point(12, 12), AutoSize = true };
            editor.SetBounds(12, 36, 356, Math.Max(editor.Height, 22));
            editor.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(212, 92), Width = 75 };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(293, 92), Width = 75 };
            form.Controls.AddRange(new Control[] { prompt, editor, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Shown += (_, _) => (args.DefaultButtonIndex == 1 ? cancel : (Control)editor).Focus();
            var result = args.Owner != null ? form.ShowDialog(args.Owner) : form.ShowDialog();
            editor.DoValidate();
            form.Controls.Remove(editor);
            return result == DialogResult.OK ? editor.EditValue : null;
        }
    }

    /// <summary>File-open dialog (System.Windows.Forms.OpenFileDialog).</summary>
    public class XtraOpenFileDialog : Component
    {
        public string FileName { get; set; }
        public string[] FileNames { get; private set; } = [];
        public string Filter { get; set; }
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public bool Multiselect { get; set; }

        public DialogResult ShowDialog() => ShowDialog(null);
        public DialogResult ShowDialog(IWin32Window owner)
        {
            using var d = new OpenFileDialog { Filter = Filter ?? "", Title = Title ?? "", FileName = FileName ?? "", InitialDirectory = InitialDirectory ?? "", Multiselect = Multiselect };
            var r = owner != null ? d.ShowDialog(owner) : d.ShowDialog();
            if (r == DialogResult.OK) { FileName = d.FileName; FileNames = d.FileNames; }
            return r;
        }
    }

    /// <summary>Global UI settings; only recorded (Mono scales by its own DPI).</summary>
    public static class WindowsFormsSettings
    {
        public static bool AllowDpiScale { get; set; }
        public static DefaultBoolean AllowAutoScale { get; set; }
        /// <summary>
        /// This method is empty here. In DevExpress it makes the process DPI-aware.
        /// </summary>
        public static void SetDPIAware() { }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>Shows an error icon with the message next to an editor (System.Windows.Forms.ErrorProvider).</summary>
    public class DXErrorProvider : Component
    {
        private readonly ErrorProvider _provider = new() { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) { container?.Add(this); }
        public void SetError(Control control, string errorText) => _provider.SetError(control, errorText ?? "");
        public string GetError(Control control) => _provider.GetError(control);
        protected override void Dispose(bool disposing) { if (disposing) _provider.Dispose(); base.Dispose(disposing); }
    }
}
