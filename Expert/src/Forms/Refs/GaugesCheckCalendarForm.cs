/*
 * Shows a read-only DevExpress calendar of equipment check deadlines, filtered by a checked list
 * of laboratory addresses. Load, the refresh button and a flagged Activated event each call
 * LoadAsync. LoadAsync fetches all rows, rebuilds the address list while keeping earlier check
 * states, and then calls ApplyFilter, which rebuilds the appointments and the status line from the
 * cached rows. Each row with a CheckTo date becomes one all-day appointment, coloured by the label
 * its zone maps to. Double-clicking an appointment opens the record form for the row id stored on
 * it and marks the calendar for reload on its next activation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraScheduler;
using ExpertModels.Laboratory;
using Expert.Utils;

namespace Expert.Forms.Refs;

/// <summary>
/// Календарь контроля сроков поверки оборудования на выбранных адресах лабораторий.
/// Цвет события соответствует зоне контроля.
/// </summary>
public class GaugesCheckCalendarForm : XtraForm
{
    /// <summary>
    /// Combined with GaugeModelName and the row id into the key passed to OpenForm, so id 42 gives
    /// "GaugesRecordForm_GaugeModel_42".
    /// </summary>
    private const string GaugesRecordFormName = "GaugesRecordForm";
    private const string GaugeModelName = "GaugeModel";

    private readonly SchedulerControl _scheduler;
    private readonly SchedulerDataStorage _storage;
    private readonly LabelControl _statusLabel;
    private readonly BarManager _barManager;
    private readonly Bar _toolbar;
    private readonly DateNavigator _dateNavigator;
    private readonly CheckedListBoxControl _addressFilter;

    /// <summary>
    /// Full unfiltered result of the last successful load; ApplyFilter always filters from this
    /// list, so unchecking an address needs no reload.
    /// </summary>
    private List<GaugeUpcomingModel> _rows = [];
    /// <summary>
    /// Set while the list is rebuilt or bulk-checked so the ItemCheck handler does not refilter
    /// once per item; the code that sets it calls ApplyFilter once afterwards where needed.
    /// </summary>
    private bool _updatingAddressFilter;
    /// <summary>
    /// Prevents overlapping loads, since Load, Activated and the refresh button can each start
    /// LoadAsync while another is still awaiting the service.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Set after a record form is opened; the next Activated clears it and reloads, so changes made
    /// in that card appear in the calendar.
    /// </summary>
    private bool _refreshOnActivate;

    /// <summary>
    /// Конструктор календаря поверок.
    /// </summary>
    public GaugesCheckCalendarForm()
    {
        _scheduler = new SchedulerControl { Dock = DockStyle.Fill };
        _storage = new SchedulerDataStorage();
        _statusLabel = new LabelControl { Dock = DockStyle.Fill };
        _dateNavigator = new DateNavigator();
        _addressFilter = new CheckedListBoxControl { Dock = DockStyle.Fill, CheckOnClick = true, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };

        Text = "Календарь поверок";
        WindowState = FormWindowState.Maximized;
        StartPosition = FormStartPosition.CenterScreen;

        _barManager = new BarManager { Form = this };
        _toolbar = new Bar(_barManager, "Календарь") { DockStyle = BarDockStyle.Top, OptionsBar = { AllowQuickCustomization = false, DisableCustomization = true, DrawDragBorder = false } };
        BuildToolbar();

        _scheduler.BeginInit();
        BuildScheduler();
        _scheduler.EndInit();
        BuildLayout();

        // Async lambdas on events cannot be awaited by the caller; LoadAsync catches its own
        // exceptions so none escape here.
        Load += async (_, _) => await LoadAsync();
        Activated += async (_, _) =>
        {
            if (!_refreshOnActivate)
            {
                return;
            }

            // Cleared before awaiting, so activations that occur during the load do not trigger
            // another reload.
            _refreshOnActivate = false;
            await LoadAsync();
        };
    }

    private void BuildToolbar()
    {
        var monthButton = new BarButtonItem(_barManager, "Месяц");
        monthButton.ItemClick += (_, _) => _scheduler.ActiveViewType = SchedulerViewType.Month;
        var yearButton = new BarButtonItem(_barManager, "Год");
        yearButton.ItemClick += (_, _) => _scheduler.ActiveViewType = SchedulerViewType.Year;
        var todayButton = new BarButtonItem(_barManager, "Сегодня");
        todayButton.ItemClick += (_, _) => _scheduler.Start = DateTime.Today;
        var refreshButton = new BarButtonItem(_barManager, "Обновить");
        refreshButton.ItemClick += async (_, _) => await LoadAsync();
        var closeButton = new BarButtonItem(_barManager, "Закрыть");
        closeButton.ItemClick += (_, _) => Close();

        // The day and week view buttons come first on the toolbar, before month and year; each
        // handler captures its own loop variable, so every button switches to its own view.
        foreach (var (caption, view) in new[]
        {
            ("День", SchedulerViewType.Day),
            ("Рабочая неделя", SchedulerViewType.WorkWeek),
            ("Неделя", SchedulerViewType.FullWeek),
        })
        {
            var item = new BarButtonItem(_barManager, caption);
            item.ItemClick += (_, _) => _scheduler.ActiveViewType = view;
            _toolbar.AddItem(item);
        }

        _toolbar.AddItem(monthButton);
        _toolbar.AddItem(yearButton);
        // BeginGroup draws a separator before "Today" and before "Close".
        _toolbar.AddItem(todayButton).BeginGroup = true;
        _toolbar.AddItem(refreshButton);
        _toolbar.AddItem(closeButton).BeginGroup = true;
    }

    private void BuildLayout()
    {
        var splitContainer = new SplitContainerControl
        {
            Dock = DockStyle.Fill,
            FixedPanel = SplitFixedPanel.Panel1,
            SplitterPosition = 300,
        };
        // Minimum sizes keep both the filter panel and the scheduler usable when the splitter is
        // dragged.
        splitContainer.Panel1.MinSize = 240;
        splitContainer.Panel2.MinSize = 400;

        _dateNavigator.BeginInit();
        _dateNavigator.Dock = DockStyle.Top;
        _dateNavigator.RowCount = 1;
        _dateNavigator.ColumnCount = 1;
        _dateNavigator.AutoSize = true;
        // Binds the navigator to the scheduler, so picking a date moves the calendar.
        _dateNavigator.SchedulerControl = _scheduler;
        _dateNavigator.EndInit();

        var filterGroup = new GroupControl { Text = "Лаборатории (адреса)", Dock = DockStyle.Fill };
        var buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4), WrapContents = false };
        var selectAllButton = new SimpleButton { Text = "Выбрать все", AutoSize = true };
        var clearAllButton = new SimpleButton { Text = "Снять все", AutoSize = true };
        selectAllButton.Click += (_, _) => SetAllAddressesChecked(true);
        clearAllButton.Click += (_, _) => SetAllAddressesChecked(false);
        buttonsPanel.Controls.Add(selectAllButton);
        buttonsPanel.Controls.Add(clearAllButton);

        _addressFilter.ItemAutoHeight = true;
        _addressFilter.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        _addressFilter.ItemCheck += (_, _) =>
        {
            if (!_updatingAddressFilter)
            {
                ApplyFilter();
            }
        };
        filterGroup.Controls.Add(_addressFilter);
        // In WinForms docking, the control added last is laid out first, so the Top button panel
        // claims its edge before the Fill list takes the remaining space.
        filterGroup.Controls.Add(buttonsPanel);

        splitContainer.Panel1.Controls.Add(filterGroup);
        // Same docking order as above: the navigator is docked to the top first, and the filter
        // group fills the rest of the left panel.
        splitContainer.Panel1.Controls.Add(_dateNavigator);
        // Adding the scheduler here moves it out of the form's Controls, where BuildScheduler put
        // it, into the right split panel.
        splitContainer.Panel2.Controls.Add(_scheduler);

        Controls.Add(splitContainer);
        // Front of the z-order is docked last, so the split container fills whatever space the
        // toolbar and the bottom status panel leave.
        splitContainer.BringToFront();
    }

    private void BuildScheduler()
    {
        // The label order makes indices 0 to 4 the keys that LabelOf returns and that
        // SchedulerOnAppointmentViewInfoCustomizing uses for colours; reordering these lines
        // changes both.
        _storage.Appointments.Labels.Clear();
        _storage.Appointments.Labels.Add(Color.Firebrick, "Запрещено", "Запрещено применять");
        _storage.Appointments.Labels.Add(Color.DarkOrange, "Срочно", "Срочно");
        _storage.Appointments.Labels.Add(Color.Goldenrod, "Внимание", "Внимание");
        _storage.Appointments.Labels.Add(Color.SteelBlue, "Планирование", "Планирование");
        _storage.Appointments.Labels.Add(Color.SeaGreen, "В сроке", "В сроке");

        _scheduler.DataStorage = _storage;
        _scheduler.AppointmentViewInfoCustomizing += SchedulerOnAppointmentViewInfoCustomizing;
        _scheduler.ActiveViewType = SchedulerViewType.Month;
        _scheduler.Start = DateTime.Today;
        // Every editing path is disabled; the calendar only displays dates, and changes happen
        // through the record form opened by double-click.
        _scheduler.OptionsCustomization.AllowAppointmentCreate = UsedAppointmentType.None;
        _scheduler.OptionsCustomization.AllowAppointmentDelete = UsedAppointmentType.None;
        _scheduler.OptionsCustomization.AllowAppointmentDrag = UsedAppointmentType.None;
        _scheduler.OptionsCustomization.AllowAppointmentResize = UsedAppointmentType.None;
        _scheduler.OptionsCustomization.AllowInplaceEditor = UsedAppointmentType.None;
        _scheduler.OptionsCustomization.AllowAppointmentEdit = UsedAppointmentType.None;
        _scheduler.OptionsCustomization.AllowAppointmentCopy = UsedAppointmentType.None;
        _scheduler.MouseDoubleClick += SchedulerOnMouseDoubleClick;

        var statusPanel = new PanelControl { Dock = DockStyle.Bottom, Height = 26, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };
        statusPanel.Controls.Add(_statusLabel);
        Controls.Add(_scheduler);
        Controls.Add(statusPanel);
    }

    private async Task LoadAsync()
    {
        if (_loading || IsDisposed)
        {
            return;
        }

        _loading = true;
        try
        {
            Cursor = Cursors.WaitCursor;
            var rows = await UiExts.GetCrudService<GaugeUpcomingModel>().GetListAsync();
            // The form may have closed while the service call was awaited; in that case no
            // controls are touched.
            if (IsDisposed)
            {
                return;
            }

            _rows = rows;
            // Must run before ApplyFilter, which reads the checked ids from the rebuilt list.
            UpdateAddressFilter();
            ApplyFilter();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            if (IsDisposed)
            {
                return;
            }

            _statusLabel.Text = "  Не удалось загрузить сроки поверок.";
            XtraMessageBox.Show(ex.Message, "Календарь поверок", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            _loading = false;
            if (!IsDisposed)
            {
                Cursor = Cursors.Default;
            }
        }
    }

    private void UpdateAddressFilter()
    {
        // Saves the current check state per address id so a reload keeps the user's selection.
        var checkedById = _addressFilter.Items.Cast<CheckedListBoxItem>()
            .ToDictionary(item => (int)item.Value, item => item.CheckState);
        // DistinctBy keeps the first row for each address id, so that row supplies the displayed
        // name; the ids are unique, which keeps later dictionary keys unique too.
        var addresses = _rows
            .DistinctBy(row => row.LaboratoryAddressId)
            .OrderBy(row => row.LaboratoryAddressName)
            .ToList();

        _updatingAddressFilter = true;
        _addressFilter.BeginUpdate();
        try
        {
            _addressFilter.Items.Clear();
            foreach (var address in addresses)
            {
                // Addresses not seen before default to checked, and addresses missing from the new
                // data disappear. For example, if address 5 was unchecked and address 9 is new, 5
                // stays unchecked and 9 appears checked.
                _addressFilter.Items.Add(new CheckedListBoxItem(
                    address.LaboratoryAddressId,
                    address.LaboratoryAddressName ?? $"Адрес #{address.LaboratoryAddressId}",
                    checkedById.GetValueOrDefault(address.LaboratoryAddressId, CheckState.Checked)));
            }
        }
        finally
        {
            _addressFilter.EndUpdate();
            _updatingAddressFilter = false;
        }
    }

    private HashSet<int> GetCheckedAddressIds()
    {
        // Only fully Checked items count; an item in any other check state is treated as excluded.
        return _addressFilter.Items.Cast<CheckedListBoxItem>()
            .Where(item => item.CheckState == CheckState.Checked)
            .Select(item => (int)item.Value)
            .ToHashSet();
    }

    /// <summary>
    /// Checks or unchecks every address with item events suppressed, then refilters once.
    /// </summary>
    private void SetAllAddressesChecked(bool isChecked)
    {
        _updatingAddressFilter = true;
        try
        {
            if (isChecked)
            {
                _addressFilter.CheckAll();
            }
            else
            {
                _addressFilter.UnCheckAll();
            }
        }
        finally
        {
            _updatingAddressFilter = false;
        }

        ApplyFilter();
    }

    private void ApplyFilter()
    {
        var addressIds = GetCheckedAddressIds();
        // Filters the cached rows by the checked addresses; with none checked, the calendar is
        // emptied.
        var rows = _rows.Where(row => addressIds.Contains(row.LaboratoryAddressId)).ToList();
        var shownAppointments = 0;

        // Batches the clear and all additions into one redraw.
        _scheduler.BeginUpdate();
        try
        {
            _storage.Appointments.Clear();
            foreach (var row in rows)
            {
                // Rows without a deadline get no appointment but are still counted by zone in the
                // status line below.
                if (row.CheckTo is null)
                {
                    continue;
                }

                var appointment = _storage.CreateAppointment(AppointmentType.Normal);
                appointment.AllDay = true;
                // Time of day is dropped: a CheckTo at 14:30 becomes an all-day item from midnight
                // of that date to midnight of the next.
                appointment.Start = row.CheckTo.Value.Date;
                appointment.End = row.CheckTo.Value.Date.AddDays(1);
                appointment.Subject = row.Name;
                appointment.Description = Describe(row);
                appointment.LabelKey = LabelOf(row.Zone);
                // The row id is read back from this field by SchedulerOnMouseDoubleClick to open
                // the matching record.
                appointment.CustomFields["Id"] = row.Id;
                _storage.Appointments.Add(appointment);
                shownAppointments++;
            }
        }
        finally
        {
            _scheduler.EndUpdate();
        }

        // "Selected" counts checked items against all list items; the overdue and no-check counts
        // cover all filtered rows, including those with no appointment.
        _statusLabel.Text = $"  Выбрано адресов: {addressIds.Count} из {_addressFilter.ItemCount}. " +
                            $"Сроков в календаре: {shownAppointments}. " +
                            $"Просрочено: {rows.Count(c => c.Zone == CheckZone.Запрещено)}, " +
                            $"без поверки: {rows.Count(c => c.Zone == CheckZone.ПоверкиНет)}.";
    }

    private void SchedulerOnMouseDoubleClick(object? sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }

        // Hit-tests the click point and ignores double-clicks that do not land on an appointment.
        if (_scheduler.ActiveView.CalcHitInfo(e.Location, false).ViewInfo is not DevExpress.XtraScheduler.Drawing.AppointmentViewInfo viewInfo)
        {
            return;
        }

        // Ignores appointments whose stored id is missing, not an int, or not positive.
        if (viewInfo.Appointment.CustomFields["Id"] is not int id || id <= 0)
        {
            return;
        }

        try
        {
            var recordForm = new GaugesRecordForm(id);
            try
            {
                Program.MainForm.OpenForm(recordForm, $"{GaugesRecordFormName}_{GaugeModelName}_{id}", false);
                // Only set after OpenForm returns without an exception.
                _refreshOnActivate = true;
            }
            finally
            {
                // If the new form did not become an MDI child, nothing else holds it, so it is
                // disposed here.
                if (recordForm.MdiParent == null)
                {
                    recordForm.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Карточка оборудования", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Builds the appointment description from the document, the days remaining and the address
    /// name, one per line, skipping absent parts. For example, DaysLeft -3 gives "просрочено на 3
    /// дн." and DaysLeft 10 gives "осталось 10 дн."; with every part missing, the result is an
    /// empty string.
    /// </summary>
    private static string Describe(GaugeUpcomingModel row)
    {
        var lines = new List<string>();
        if (!string.IsNullOrWhiteSpace(row.Document))
        {
            lines.Add(row.Document);
        }

        if (row.DaysLeft is not null)
        {
            lines.Add(row.DaysLeft < 0 ? $"просрочено на {-row.DaysLeft} дн." : $"осталось {row.DaysLeft} дн.");
        }

        if (!string.IsNullOrWhiteSpace(row.LaboratoryAddressName))
        {
            lines.Add(row.LaboratoryAddressName);
        }

        return string.Join(Environment.NewLine, lines);
    }

    private void SchedulerOnAppointmentViewInfoCustomizing(object? sender, AppointmentViewInfoCustomizingEventArgs e)
    {
        // Skips appointments whose label key is not an int or is out of the range of defined
        // labels.
        if (e.ViewInfo.Appointment.LabelKey is not int key || key < 0 || key >= _storage.Appointments.Labels.Count)
        {
            return;
        }

        var appearance = e.ViewInfo.Appearance;
        appearance.BackColor = _storage.Appointments.Labels[key].Color;
        // Setting both colours to the same value gives a flat fill with no gradient.
        appearance.BackColor2 = appearance.BackColor;
        // Keys 1 and 2 are the orange and goldenrod labels, which get black text; the other labels
        // get white text.
        appearance.ForeColor = key is 1 or 2 ? Color.Black : Color.White;
        appearance.Options.UseBackColor = true;
        appearance.Options.UseForeColor = true;
    }

    /// <summary>
    /// Any zone not listed here, including ПоверкиНет, maps to label 4, the green "В сроке" label.
    /// </summary>
    private static int LabelOf(CheckZone zone) => zone switch
    {
        CheckZone.Запрещено => 0,
        CheckZone.Срочно => 1,
        CheckZone.Внимание => 2,
        CheckZone.Планирование => 3,
        _ => 4,
    };
}
