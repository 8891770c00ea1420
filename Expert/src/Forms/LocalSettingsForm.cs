/*
 * A settings dialog that shows the fields of Program.LocalSettings as a generated one-column
 * DevExpress layout whose editors are bound to that object. The sign-in fields are left out, and
 * PathToFiles uses a custom button editor that a folder browser fills. The constructor depends on
 * InitializeComponent having created the layout control first. The toolbar button only closes the
 * form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraDataLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using Expert.Properties;

namespace Expert.Forms;

/// <summary>
/// Edits Program.LocalSettings directly through data binding, so every change takes effect as it is
/// made and closing the form needs no separate save step.
/// </summary>
public class LocalSettingsForm : XtraForm
{
    /// <summary>
    /// Created here rather than in InitializeComponent and handed to RetrieveFields as the editor
    /// for PathToFiles, so its binding and button handler are set before the layout takes it over.
    /// </summary>
    private readonly ButtonEdit _fileToPath = new();
    private IContainer components;
    private BindingSource appSettingsBindingSource;
    private DataLayoutControl dataLayoutCtrl;
    private LayoutControlGroup Root;
    private BarManager barManager1;
    private Bar bar2;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarLargeButtonItem closeSaveBtn;

    public LocalSettingsForm()
    {
        // Must run first: it creates dataLayoutCtrl, which the rest of the constructor uses.
        InitializeComponent();

        // The path editor is read-only, so the folder browser button is the only way to change the
        // path shown.
        _fileToPath.ButtonClick += FileToPathOnButtonClick;
        // OnPropertyChanged writes each change straight back to Program.LocalSettings instead of
        // waiting for validation.
        _fileToPath.DataBindings.Add("Text", Program.LocalSettings, nameof(LocalSettings.PathToFiles), true,
            DataSourceUpdateMode.OnPropertyChanged);
        _fileToPath.ReadOnly = true;

        // BeginUpdate/EndUpdate wrap the field generation so the layout is rebuilt once rather
        // than per field.
        dataLayoutCtrl.BeginUpdate();
        // DataSource must be set before RetrieveFields, which reads this object's properties to
        // decide which editors to build.
        dataLayoutCtrl.DataSource = Program.LocalSettings;
        // Properties not named in CustomListParameters get default editors; the named ones are
        // either skipped or given a supplied control.
        dataLayoutCtrl.RetrieveFields(new RetrieveFieldsParameters
        {
            ColumnCount = 1,
            DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged,
            CustomListParameters = new List<RetrieveFieldParameters>()
            {
                new()
                {
                    // GenerateField = false keeps the sign-in fields out of this form even though
                    // they belong to the same settings object.
                    FieldName = "Login",
                    GenerateField = false
                },
                new()
                {
                    FieldName = "Password",
                    GenerateField = false
                },
                new()
                {
                    FieldName = "Remember",
                    GenerateField = false
                },
                new()
                {
                    ControlForField = _fileToPath,
                    FieldName = "PathToFiles",
                    GenerateField = true
                }
            }
        });
        dataLayoutCtrl.EndUpdate();
    }

    private void FileToPathOnButtonClick(object sender, ButtonPressedEventArgs e)
    {
        var fb = new System.Windows.Forms.FolderBrowserDialog();
        // With Desktop as the root, the dialog browses the tree under the desktop.
        fb.RootFolder = Environment.SpecialFolder.Desktop;
        // A blank stored path leaves SelectedPath unset, so the dialog opens at its Desktop root.
        if (!string.IsNullOrWhiteSpace(Program.LocalSettings.PathToFiles))
        {
            fb.SelectedPath = Program.LocalSettings.PathToFiles;
        }

        // Cancelling leaves the stored path unchanged.
        if (fb.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }

        // The chosen folder is written to the settings object itself rather than to the read-only
        // editor.
        Program.LocalSettings.PathToFiles = fb.SelectedPath;
    }

    private void closeSaveBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// components owns the binding source and bar manager, so disposing it releases them with the
    /// form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Reads ShowSmallIcons to choose a 16x16 icon with the caption on the right or a 32x32 icon
    /// with the caption below, so that setting must be loaded before the form is built.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(LocalSettingsForm));
        appSettingsBindingSource = new BindingSource(components);
        dataLayoutCtrl = new DataLayoutControl();
        Root = new LayoutControlGroup();
        barManager1 = new BarManager(components);
        bar2 = new Bar();
        closeSaveBtn = new BarLargeButtonItem();
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        ((ISupportInitialize)appSettingsBindingSource).BeginInit();
        ((ISupportInitialize)dataLayoutCtrl).BeginInit();
        ((ISupportInitialize)Root).BeginInit();
        ((ISupportInitialize)barManager1).BeginInit();
        SuspendLayout();
        appSettingsBindingSource.DataSource = typeof(LocalSettings);
        dataLayoutCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        dataLayoutCtrl.Location = new System.Drawing.Point(0, 56);
        dataLayoutCtrl.Name = "dataLayoutCtrl";
        dataLayoutCtrl.Root = Root;
        dataLayoutCtrl.Size = new System.Drawing.Size(422, 192);
        dataLayoutCtrl.TabIndex = 0;
        dataLayoutCtrl.Text = "dataLayoutControl1";
        Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        Root.GroupBordersVisible = false;
        Root.Name = "Root";
        Root.Size = new System.Drawing.Size(422, 192);
        Root.TextVisible = false;
        barManager1.Bars.AddRange(new Bar[]
        {
            bar2
        });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.Form = this;
        barManager1.Items.AddRange(new BarItem[]
        {
            closeSaveBtn
        });
        barManager1.MaxItemId = 1;
        bar2.BarName = "Инструменты";
        bar2.DockCol = 0;
        bar2.DockRow = 0;
        bar2.DockStyle = BarDockStyle.Top;
        bar2.LinksPersistInfo.AddRange(new LinkPersistInfo[]
        {
            new(closeSaveBtn)
        });
        bar2.OptionsBar.AllowQuickCustomization = false;
        bar2.OptionsBar.DisableClose = true;
        bar2.OptionsBar.DisableCustomization = true;
        bar2.OptionsBar.DrawDragBorder = false;
        bar2.OptionsBar.UseWholeRow = true;
        bar2.Text = "Инструменты";
        closeSaveBtn.Caption = "Сохранить/&Закрыть";
        closeSaveBtn.Id = 0;
        closeSaveBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? global::DevExpress.Images.ImageResourceCache.Default.GetImage("images/save/saveandclose_16x16.png")
            : global::DevExpress.Images.ImageResourceCache.Default.GetImage("images/save/saveandclose_32x32.png");
        closeSaveBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        closeSaveBtn.Name = "closeSaveBtn";
        closeSaveBtn.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        closeSaveBtn.ItemClick += closeSaveBtn_ItemClick;
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
        barDockControlTop.Location = new System.Drawing.Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new System.Drawing.Size(422, 56);
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        barDockControlBottom.Location = new System.Drawing.Point(0, 248);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new System.Drawing.Size(422, 0);
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        barDockControlLeft.Location = new System.Drawing.Point(0, 56);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new System.Drawing.Size(0, 192);
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
        barDockControlRight.Location = new System.Drawing.Point(422, 56);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new System.Drawing.Size(0, 192);
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(422, 248);
        Controls.Add(dataLayoutCtrl);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        IconOptions.Icon = global::Expert.Properties.Resources.expert_512;
        Name = "LocalSettingsForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        Text = "Настройки подключения";
        ((ISupportInitialize)appSettingsBindingSource).EndInit();
        ((ISupportInitialize)dataLayoutCtrl).EndInit();
        ((ISupportInitialize)Root).EndInit();
        ((ISupportInitialize)barManager1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
