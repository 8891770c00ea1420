/*
 * Opens an Excel equipment workbook in a read-only spreadsheet and parses it into
 * EquipmentExcelModel rows shown in a grid. It checks those rows against the database for the
 * chosen laboratory address and tag prefix, and writes them only after the user confirms. OpenBook
 * fills _data and then calls ValidateAsync, and changes to the address, owner or prefix editors
 * call it again. ImportAsync checks the rows once more, waits for any validation that is running,
 * asks for confirmation, writes under the same gate, and then validates again. _validateGeneration
 * and _validateGate are shared by all of these, so a stale validation never overwrites newer
 * results and never runs while rows are being written.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraTab;
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;

namespace Expert.Forms.Utils;

/// <summary>
/// Загрузка оборудования из книги оснащенности.
///
/// Разбор и проверка ничего не пишут в базу, запись выполняется только
/// после подтверждения.
/// </summary>
public partial class EquipmentImportForm : XtraForm
{
   private readonly XtraTabControl _tabs = new() { Dock = DockStyle.Fill };
   private readonly GridControl _gridCtrl = new() { Dock = DockStyle.Fill };
   private readonly GridView _gridVw = new();
   /// <summary>
   /// Read-only because the book is only shown on the second tab; the parser reads its Document.
   /// </summary>
   private readonly SpreadsheetControl _spreadsheet = new() { Dock = DockStyle.Fill, ReadOnly = true };
   private readonly LabelControl _statusLabel = new() { Dock = DockStyle.Fill, AutoSizeMode = LabelAutoSizeMode.Vertical };

   /// <summary>
   /// The grid's data source; the service gets copies of this list holding the same row objects,
   /// and the form then reads HasError and GaugeId from _data.
   /// </summary>
   private readonly BindingList<EquipmentExcelModel> _data = new();
   private readonly EquipmentImportService _importService = new();
   /// <summary>
   /// Both lists are filled once on Load and handed to the parser; if loading fails they stay empty
   /// or partly filled.
   /// </summary>
   private readonly List<string> _ownershipNames = [];
   private readonly List<string> _contractKindNames = [];

   private readonly BaseSearchLookUpEdit<LaboratoryAddressModel> _addressEdit;
   private readonly BaseSearchLookUpEdit<CustomerModel> _ownerEdit;
   private readonly TextEdit _tagPrefixEdit = new();

   private readonly BarManager _barManager;
   private readonly Bar _toolbar;
   private BarButtonItem _openBtn = null!;
   private BarButtonItem _importBtn = null!;

   /// <summary>
   /// The committed prefix that is passed to validation; _tagPrefixEdit.Text can run ahead of it
   /// until CommitPrefix is called.
   /// </summary>
   private string? _tagPrefix;
   /// <summary>
   /// The last prefix suggested for an address; CommitPrefix sets it to null after manual entry, so
   /// later addresses stop replacing the prefix.
   /// </summary>
   private string? _suggestedPrefix;
   /// <summary>
   /// While true, ValidateAsync returns at once; it is set only while the suggested prefix is
   /// written into the editor.
   /// </summary>
   private bool _suspendValidate;
   /// <summary>
   /// Raised by every ValidateAsync call and by OpenBook; a run whose captured number no longer
   /// matches discards its result.
   /// </summary>
   private int _validateGeneration;
   /// <summary>
   /// Lets one holder in at a time, either a validation run or the write; ImportAsync takes it and
   /// releases it straight away just to wait.
   /// </summary>
   private readonly SemaphoreSlim _validateGate = new(1, 1);

   public EquipmentImportForm()
   {
      InitializeComponent();

      // Each lookup's EditValue is the record Id, which the rest of the form turns into an int
      // with Convert.ToInt32.
      _addressEdit = new(new()
      {
         CrudService = UiExts.GetCrudService<LaboratoryAddressModel>(),
         DisplayMember = "Name",
         ValueMember = "Id"
      });
      _ownerEdit = new(new()
      {
         CrudService = UiExts.GetCrudService<CustomerModel>(),
         DisplayMember = "Name",
         ValueMember = "Id"
      });

      // The bar manager and toolbar must exist before BuildToolbar adds buttons to them.
      _barManager = new() { Form = this };
      _toolbar = new(_barManager, "Загрузка")
      {
         DockStyle = BarDockStyle.Top,
         OptionsBar = { AllowQuickCustomization = false, DisableCustomization = true, DrawDragBorder = false }
      };

      // The tabs are added before the header and status panels, so the fill-docked tabs are docked
      // last and take the space those two leave.
      BuildToolbar();
      BuildTabs();
      BuildHeaderPanel();

      // The reference lists are awaited in the Load handler rather than in the constructor.
      Load += OnFormLoad;
   }

   private void BuildToolbar()
   {
      _openBtn = new BarButtonItem(_barManager, "Открыть книгу");
      _openBtn.ItemClick += (_, _) => OpenBook();

      // Starts disabled; RefreshImportButton enables it only once the rows pass validation and
      // both lookups are set.
      _importBtn = new BarButtonItem(_barManager, "Загрузить") { Enabled = false };
      _importBtn.ItemClick += async (_, _) => await ImportAsync();

      var closeBtn = new BarButtonItem(_barManager, "Закрыть");
      closeBtn.ItemClick += (_, _) => Close();

      _toolbar.AddItem(_openBtn);
      // BeginGroup puts a separator before the import button.
      _toolbar.AddItem(_importBtn).BeginGroup = true;
      _toolbar.AddItem(closeBtn);
   }

   /// <summary>
   /// Адрес и владелец задают контекст импорта, префикс обозначений
   /// передаётся в проверку. Проверка перезапускается при изменении
   /// каждого из них.
   /// </summary>
   private void BuildHeaderPanel()
   {
      // An address change may first replace the prefix and then validates.
      _addressEdit.EditValueChanged += async (_, _) => await OnAddressChangedAsync();
      // The owner is not sent to validation; rerunning only refreshes the status text and the
      // import button.
      _ownerEdit.EditValueChanged += async (_, _) => await ValidateAsync();

      // Validated, а не TextChanged: лишний запрос на каждой букве не нужен.
      // Подстановка префикса по адресу не переписывает введённого вручную.
      _tagPrefixEdit.Validated += async (_, _) =>
      {
         if (CommitPrefix())
            await ValidateAsync();
      };

      var header = new FlowLayoutPanel
      {
         Dock = DockStyle.Fill,
         WrapContents = false,
         Padding = new Padding(8, 4, 8, 4)
      };
      header.Controls.Add(Field("Адрес лаборатории", _addressEdit, 340));
      header.Controls.Add(Field("Владелец", _ownerEdit, 280));
      header.Controls.Add(Field("Префикс обозначений в макете", _tagPrefixEdit, 180));

      // Fixed at 62 px, which leaves room for the 48 px field panels plus the 4 px top and bottom
      // padding.
      var panel = new PanelControl { Dock = DockStyle.Top, Height = 62, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
      panel.Controls.Add(header);
      Controls.Add(panel);
   }

   /// <summary>
   /// The editor is added before the label; both are docked Top and the later-added label is docked
   /// first, so it sits above the editor.
   /// </summary>
   private static Control Field(string caption, Control editor, int width)
   {
      editor.Dock = DockStyle.Top;
      editor.Width = width;

      var label = new LabelControl { Text = caption, Dock = DockStyle.Top, Height = 18 };

      return new Panel { Width = width, Height = 48, Margin = new Padding(0, 0, 12, 0), Controls = { editor, label } };
   }

   private void BuildTabs()
   {
      _gridCtrl.MainView = _gridVw;
      _gridCtrl.ViewCollection.Add(_gridVw);
      _gridVw.GridControl = _gridCtrl;

      _gridVw.OptionsBehavior.Editable = false;
      _gridVw.OptionsView.ColumnAutoWidth = false;
      // Rows grow in height to fit cells with several lines of content.
      _gridVw.OptionsView.RowAutoHeight = true;
      _gridVw.RowCellStyle += GridRowCellStyle;

      var tabPreview = new XtraTabPage { Text = "Разбор книги" };
      tabPreview.Controls.Add(_gridCtrl);

      var tabBook = new XtraTabPage { Text = "Книга" };
      tabBook.Controls.Add(_spreadsheet);

      _tabs.TabPages.AddRange([tabPreview, tabBook]);

      var status = new PanelControl { Dock = DockStyle.Bottom, Height = 28, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
      status.Controls.Add(_statusLabel);

      Controls.Add(_tabs);
      Controls.Add(status);
   }

   private void GridRowCellStyle(object? sender, RowCellStyleEventArgs e)
   {
      // Only rows flagged HasError are coloured; any handle that does not give an
      // EquipmentExcelModel is skipped.
      if (_gridVw.GetRow(e.RowHandle) is not EquipmentExcelModel row || !row.HasError)
         return;

      e.Appearance.BackColor = Color.MistyRose;
      e.Appearance.ForeColor = Color.Firebrick;
   }

   private async void OnFormLoad(object? sender, EventArgs e)
   {
      _gridCtrl.DataSource = _data;

      // A failure is logged and the form stays usable; the parser then gets whatever names did
      // load.
      try
      {
         var ownerships = await UiExts.GetCrudService<OwnershipTypeModel>().GetListAsync();
         _ownershipNames.AddRange(ownerships.Select(s => s.Name));

         var kinds = await UiExts.GetCrudService<ContractKindModel>().GetListAsync();
         _contractKindNames.AddRange(kinds.Select(s => s.Name));
      }
      catch (Exception ex)
      {
         Program.Log.Error(ex);
      }

      SetStatus("Откройте книгу оснащенности оборудованием.");
   }

   private void SetStatus(string text)
   {
      _statusLabel.Text = "  " + text;
   }

   private void RefreshImportButton()
   {
      // All conditions must hold. Example: 10 rows, one flagged, address and owner both set, so
      // the button stays disabled.
      _importBtn.Enabled = _data.Count > 0 &&
                           _data.All(a => !a.HasError) &&
                           _addressEdit.EditValue is not null &&
                           _ownerEdit.EditValue is not null;
   }

   private async void OpenBook()
   {
      using var dialog = new XtraOpenFileDialog
      {
         Filter = "Книга Excel (*.xlsx;*.xls)|*.xlsx;*.xls",
         Title = "Книга оснащенности оборудованием"
      };

      if (dialog.ShowDialog(this) != DialogResult.OK)
         return;

      // Cleared before reading, so a failed read never leaves the previous book's rows importable.
      _data.Clear();
      _importBtn.Enabled = false;

      // Заодно обрывает проверку, которая шла по прошлой книге.
      _validateGeneration++;

      SetStatus("Читаю книгу...");

      try
      {
         Cursor = Cursors.WaitCursor;

         // Loads on the UI thread, and the wait cursor set just above covers the load.
         _spreadsheet.LoadDocument(dialog.FileName);

         // Matches cells against the names loaded on Load and reports problems that do not stop
         // parsing through the out list.
         var rows = EquipmentImportParser.Parse(_spreadsheet.Document,
            _ownershipNames, _contractKindNames, out var problems);

         _data.Clear();
         foreach (var row in rows)
            _data.Add(row);

         // With no rows, validation is skipped and the problems, or a generic notice when there
         // are none, are shown as a warning.
         if (_data.Count == 0)
         {
            SetStatus("В книге не нашлось строк оборудования.");
            XtraMessageBox.Show(problems.Count > 0 ? string.Join(Environment.NewLine, problems) : "В книге не нашлось строк оборудования.",
               "Загрузка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            RefreshImportButton();
            return;
         }

         // The status shows the validation result before any parse problems are listed.
         await ValidateAsync();

         if (problems.Count > 0)
         {
            XtraMessageBox.Show(string.Join(Environment.NewLine, problems),
               "Загрузка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
      }
      catch (Exception ex)
      {
         Program.Log.Error(ex);

         _data.Clear();
         RefreshImportButton();
         SetStatus("Книга не прочитана.");

         XtraMessageBox.Show(ex.Message, "Не удалось прочитать книгу",
            MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
         Cursor = Cursors.Default;
      }
   }

   private async Task OnAddressChangedAsync()
   {
      if (_addressEdit.EditValue is not null)
      {
         // EditValue holds the address Id, because the lookup's ValueMember is Id.
         var addressId = Convert.ToInt32(_addressEdit.EditValue);

         try
         {
            var prefix = await _importService.SuggestTagPrefixAsync(addressId);

            // The suggestion replaces the prefix only when the prefix is blank or still equals the
            // last suggestion. Example: address one suggests "A" and the user keeps it; address
            // two suggests "B", and since "A" equals _suggestedPrefix it becomes "B". Had the user
            // typed "C", CommitPrefix would have cleared _suggestedPrefix and "C" would stay.
            if (string.IsNullOrWhiteSpace(_tagPrefix) ||
                string.Equals(_tagPrefix, _suggestedPrefix, StringComparison.CurrentCultureIgnoreCase))
            {
               // _tagPrefix is updated together with the editor text, so a later CommitPrefix
               // finds no change and keeps the suggestion link.
               _suspendValidate = true;
               _tagPrefix = prefix;
               _tagPrefixEdit.EditValue = prefix ?? string.Empty;
               _suspendValidate = false;
            }

            // Remembered even when it is not applied, so the next address change compares against
            // it.
            _suggestedPrefix = prefix;
         }
         catch (Exception ex)
         {
            // On failure the current prefix stays and validation below still runs.
            Program.Log.Error(ex);
         }
      }

      // Also runs when the address is cleared, so the status asks for one.
      await ValidateAsync();
   }

   /// <summary>
   /// Фиксирует префикс только при фактическом изменении — иначе Validated
   /// каждый раз запускал бы проверку ради ничего. Ввод вручную выключает
   /// подстановку по адресу: введённое не перетирается и позже.
   /// </summary>
   private bool CommitPrefix()
   {
      if (string.Equals(_tagPrefix, _tagPrefixEdit.Text, StringComparison.Ordinal))
         return false;

      _tagPrefix = _tagPrefixEdit.Text;
      _suggestedPrefix = null;

      return true;
   }

   /// <summary>
   /// Поколения нужны из-за await: проверку запускают из обработчиков
   /// событий, и без них при быстрой смене адреса итог устаревшей проверки
   /// мог бы переписать итог последней.
   /// </summary>
   private async Task ValidateAsync()
   {
      // The number is taken before the early returns, so even a skipped call invalidates runs
      // already in flight.
      var generation = ++_validateGeneration;

      if (_suspendValidate || _data.Count == 0)
         return;

      if (_addressEdit.EditValue is null)
      {
         SetStatus($"Строк в книге: {_data.Count}. " +
                   "Укажите адрес лаборатории — без него не проверить, " +
                   "что из этого уже заведено.");
         RefreshImportButton();
         return;
      }

      var addressId = Convert.ToInt32(_addressEdit.EditValue);

      // Stays off while the check runs; only a run that is still current turns it back on at the
      // end.
      _importBtn.Enabled = false;

      // Waits for an earlier run or the write to finish.
      await _validateGate.WaitAsync();

      try
      {
         // A newer call came in while this one waited, so the service is not called.
         if (generation != _validateGeneration)
            return;

         // The spread makes a new list, so later changes to _data do not alter what the service
         // enumerates.
         await _importService.ValidateAsync([.. _data], addressId, _tagPrefix);
      }
      catch (Exception ex)
      {
         Program.Log.Error(ex);

         // Only the latest run reports a failure; the finally block still releases the gate on the
         // return below.
         if (generation == _validateGeneration)
            SetStatus("Проверка не выполнена. Измените адрес, владельца или префикс, чтобы повторить.");
         return;
      }
      finally
      {
         _validateGate.Release();
      }

      // Пока шла проверка, могла начаться новая — итог должен быть от последней.
      if (generation != _validateGeneration)
         return;

      _gridCtrl.RefreshDataSource();
      _gridVw.RefreshData();

      // Every row falls into one bucket: an error, found (has GaugeId, so updated) or missing (so
      // created). Example: 10 rows, 2 errors, so the status shows only the error count.
      var errors = _data.Count(c => c.HasError);
      var found = _data.Count(c => !c.HasError && c.GaugeId is not null);
      var missing = _data.Count(c => !c.HasError && c.GaugeId is null);

      SetStatus(errors > 0
         ? $"Строк в книге: {_data.Count}. " +
           $"С ошибками: {errors} — загрузка не начнётся, пока они есть."
         : $"Строк в книге: {_data.Count}. Будет создано: {missing}, обновлено: {found}." +
         (_ownerEdit.EditValue is null ? " Укажите владельца — без него загрузка не начнётся." : string.Empty));

      RefreshImportButton();
   }

   private async Task ImportAsync()
   {
      if (_addressEdit.EditValue is null || _ownerEdit.EditValue is null)
      {
         XtraMessageBox.Show("Укажите адрес лаборатории и владельца.",
            "Загрузка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Error);
         return;
      }

      // Known errors are rejected before the prefix is committed and validation runs again.
      var errors = _data.Count(c => c.HasError);
      if (errors > 0)
      {
         XtraMessageBox.Show($"В книге {errors} строк с ошибками. Поправьте исходный файл и откройте его заново.",
            "Загрузка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Error);
         return;
      }

      // Префикс, введённый без ухода фокуса из поля, ещё не попал в проверку.
      if (CommitPrefix())
         await ValidateAsync();

      // Дожидается проверки, которая идёт сейчас.
      await _validateGate.WaitAsync();
      // Released at once, because the call only waits for a running check to end.
      _validateGate.Release();

      // Checked again because the revalidation just awaited may have flagged rows.
      if (_data.Any(a => a.HasError))
      {
         XtraMessageBox.Show("Проверка нашла ошибки. Поправьте исходный файл и откройте его заново.",
            "Загрузка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Error);
         return;
      }

      var addressId = Convert.ToInt32(_addressEdit.EditValue);
      var ownerId = Convert.ToInt32(_ownerEdit.EditValue);
      // The same split the status uses: a null GaugeId means the row is created, any other value
      // means it is updated.
      var created = _data.Count(c => c.GaugeId is null);
      var updated = _data.Count(c => c.GaugeId is not null);

      var confirm = XtraMessageBox.Show(
         $"Будет создано: {created}, обновлено: {updated}. Продолжить?",
         "Загрузка оборудования", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

      if (confirm != DialogResult.Yes)
         return;

      try
      {
         Cursor = Cursors.WaitCursor;
         _importBtn.Enabled = false;

         // The gate keeps validations from touching the rows while they are being written.
         var result = await UnderGateAsync(() => _importService.WriteAsync([.. _data], addressId, ownerId));

         SetStatus("Книга загружена.");
         XtraMessageBox.Show(result.ToString(), "Загрузка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Information);

         // Validates again against the database after the write, so the grid and status show its
         // new state.
         await ValidateAsync();
      }
      catch (Exception ex)
      {
         Program.Log.Error(ex);

         SetStatus("Загрузка не выполнена, база не изменилась.");
         XtraMessageBox.Show(ex.Message, "Ошибка загрузки", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
         Cursor = Cursors.Default;
         // Runs after success and after failure; the button comes back only if its conditions
         // still hold.
         RefreshImportButton();
      }
   }

   /// <summary>
   /// Holds _validateGate for the whole action and releases it even if the action throws;
   /// ValidateAsync calls made meanwhile wait at the gate.
   /// </summary>
   private async Task<T> UnderGateAsync<T>(Func<Task<T>> action)
   {
      await _validateGate.WaitAsync();
      try
      {
         return await action();
      }
      finally
      {
         _validateGate.Release();
      }
   }
}
