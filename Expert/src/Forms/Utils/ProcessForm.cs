using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Images;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Models;
using Expert.Utils;
using ExpertModels;

namespace Expert.Forms.Utils;

public partial class ProcessForm<T> : XtraForm
{
    private readonly Dictionary<T, ToDoActionEnum> _input;
    private readonly ProcessFormParametersModel _parameters;
    private readonly bool _showProtocolTypeName;

    private readonly BindingSource _bindingSource = new BindingSource();
    private readonly BindingList<ProcessItemModel> _bindingList = new BindingList<ProcessItemModel>();
    /// <summary>
    /// Starts true, so closing mid-run asks for confirmation; cleared by Stop, by the end of the
    /// loop, or when there is nothing to run.
    /// </summary>
    private bool _inProgress = true;
    /// <summary>
    /// Called once per entry with the entry, the shared parameters and the row already added to the
    /// bound list; if unset, Shown closes the form without processing anything.
    /// </summary>
    public Func<KeyValuePair<T, ToDoActionEnum>, ProcessFormParametersModel, ProcessItemModel, Task>? ToDoAction;

    public ProcessForm()
    {
        InitializeComponent();
        // The grid is bound through a BindingSource over the BindingList, so rows added during
        // processing appear without rebinding.
        _bindingSource.DataSource = _bindingList;
        GridCtrl.DataSource = _bindingSource;
    }

    public ProcessForm(Dictionary<T, ToDoActionEnum> input, ProcessFormParametersModel parameters, bool showProtocolTypeName = false)
    {
        InitializeComponent();
        _input = input;
        _parameters = parameters;
        _showProtocolTypeName = showProtocolTypeName;
        _bindingSource.DataSource = _bindingList;
        GridCtrl.DataSource = _bindingSource;
    }

    private void ProcessForm_Load(object sender, EventArgs e)
    {
        GridVw.OptionsBehavior.ReadOnly = true;
        GridVw.OptionsView.ShowGroupPanel = false;
        GridVw.OptionsView.RowAutoHeight = true;
        // The ErrorMessage cells wrap and align to the top, and RowAutoHeight lets rows grow to
        // fit long messages.
        var col = GridVw.Columns.ColumnByFieldName(nameof(ProcessItemModel.ErrorMessage));
        if (col != null)
        {
            col.AppearanceCell.TextOptions.WordWrap = WordWrap.Wrap;
            col.AppearanceCell.TextOptions.VAlignment = VertAlignment.Top;
        }

        if (!_showProtocolTypeName)
        {
            GridColumn? col2 = GridVw.Columns.ColumnByFieldName(nameof(ProcessItemModel.ProtocolTypeName));
            if (col2 != null)
            {
                col2.Visible = false;
            }
        }

        // Close stays disabled until processing ends or is stopped; the designer sets ControlBox
        // to false, so there is no title-bar close box either.
        CloseBtn.Enabled = false;
        CloseBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ?
            ImageResourceCache.Default.GetImage("images/actions/close_16x16.png")
            : ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
        CloseBtn.CaptionAlignment =
            Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        CloseBtn.ItemClick += (_, _) => { Close(); };

        StopBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ?
            ImageResourceCache.Default.GetImage("images/arrows/stop_16x16.png")
            : ImageResourceCache.Default.GetImage("images/arrows/stop_32x32.png");
        StopBtn.CaptionAlignment =
            Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        StopBtn.ItemClick += (_, _) => Stop();

        SaveBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ?
            ImageResourceCache.Default.GetImage("office2013/save/saveto_16x16.png")
            : ImageResourceCache.Default.GetImage("office2013/save/saveto_32x32.png");
        SaveBtn.CaptionAlignment =
            Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        SaveBtn.ItemClick += (_, _) =>
        {
            SaveFileDialog sfd = new()
            {
                Filter = "Excel files (*.xlsx)|*.xlsx",
                Title = "Сохранить результат выгрузки",
                RestoreDirectory = true,
                FileName = $"Протокол {Text} {DateTime.Now:yyyy-dd-M--HH-mm}.xlsx"
            };
            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            GridVw.ExportToXlsx(sfd.FileName);
        };

        // Colours only the Result cell: yellow for a warning, red for an error, and the default
        // background for any other result.
        GridVw.RowCellStyle += (o, args) =>
        {
            if (o is not GridView view)
            {
                return;
            }

            object? o1 = view.GetRowCellValue(args.RowHandle, nameof(ProcessItemModel.Result));

            ProcessItemResult r = (ProcessItemResult)o1;
            if (args.Column.FieldName == nameof(ProcessItemModel.Result))
            {
                args.Appearance.BackColor = r switch
                {
                    ProcessItemResult.Предупреждение => Color.Yellow,
                    ProcessItemResult.Ошибка => Color.Red,
                    _ => args.Appearance.BackColor
                };
            }
        };


        ProgressBar.Position = 0;
        ProgressBar.Properties.Minimum = 0;
        // One step per input entry, so the bar fills only if every entry runs; with 40 entries and
        // a stop after 10, it ends at 10 of 40.
        ProgressBar.Properties.Maximum = _input.Count;
        ProgressBar.Properties.Step = 1;
        ProgressBar.ShowProgressInTaskBar = true;
        ProgressBar.Properties.ShowTitle = true;
    }

    /// <summary>
    /// Returns true only when the user confirms. The loop sees the cleared flag before the next
    /// entry, so the action being awaited still finishes.
    /// </summary>
    private bool Stop()
    {
        if (XtraMessageBox.Show("Остановить?", "Внимание", MessageBoxButtons.YesNo) == DialogResult.No)
        {
            return false;
        }

        _inProgress = false;
        StopBtn.Enabled = false;
        CloseBtn.Enabled = true;

        return true;
    }

    /// <summary>
    /// After processing has ended, the form closes without a prompt. While a run is in progress,
    /// declining the Stop prompt cancels the close.
    /// </summary>
    private void ProcessForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (!_inProgress)
        {
            return;
        }

        if (!Stop())
        {
            e.Cancel = true;
        }
    }

    private async void ProcessForm_Shown(object sender, EventArgs e)
    {
        // With nothing to run, the flag is cleared first so that the FormClosing handler lets
        // Close go through without asking.
        if (_input.Count == 0 || ToDoAction == null)
        {
            _inProgress = false;
            Close();
            return;
        }

        GridVw.ShowLoadingPanel();

        try
        {
            foreach (var o in _input)
            {
                // This check runs before each entry, so Stop takes effect between entries and
                // never interrupts an awaited action.
                if (!_inProgress)
                {
                    break;
                }

                // Name is read from the key by property name; if that value is not a string, the
                // as cast leaves it null.
                ProcessItemModel row = new()
                {
                    Name = o.Key.GetValue(nameof(ProcessItemModel.Name)) as string,
                    Result = ProcessItemResult.Обработка
                };

                _bindingList.Add(row);

                // Awaiting keeps entries strictly sequential, while the async void handler hands
                // control back to the UI at each await so the buttons still respond.
                await ToDoAction.Invoke(o, _parameters, row);

                ProgressBar.PerformStep();
                GridVw.BestFitColumns(true);
            }
        }
        catch (Exception exception)
        {
            // An exception from any action ends the whole run, so later entries are skipped; the
            // error is logged and shown.
            Program.Log.Error(exception);
            XtraMessageBox.Show(exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // This runs after completion, after a stop and after an error alike, so Close is
            // enabled in every case.
            _inProgress = false;
            StopBtn.Enabled = false;
            CloseBtn.Enabled = true;
            GridVw.HideLoadingPanel();
        }
    }
}
