/*
 * A report's list of selected requisites is edited here and written back to the report's rows of
 * SelectParameterNoModel. LoadAsync reads the rows for ReportName, ordered by ReportSort, into
 * Data, which the grid shows. The Add button appends requisites picked from the requisite
 * directory, and the Remove button drops the selected rows, but only in memory. SaveAsync then
 * makes the stored rows match Data and writes each row's position as its sort order. ReportName
 * must be set before LoadAsync, SaveAsync or an add, because it keys every query and new row.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Parameters;

namespace Expert.Controls;

/// <summary>
/// Реквизиты, выбранные для отчета: список хранится в таблице select_parameters по имени отчета
/// (ReportName) в порядке ReportSort. Добавление - выбором из справочника реквизитов,
/// удаление - выделенных строк; запись в базу - SaveAsync.
/// </summary>
public class SelectParametersControl : XtraUserControl
{
    /// <summary>
    /// AutoGenerateColumns is false, so the grid shows no columns until SetColumns is called.
    /// </summary>
    private readonly DataGridView _grid = new()
    {
        Dock = DockStyle.Fill,
        AutoGenerateColumns = false,
        AllowUserToAddRows = false,
        AllowUserToDeleteRows = false,
        ReadOnly = true,
        SelectionMode = DataGridViewSelectionMode.FullRowSelect,
        RowHeadersVisible = false,
        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
    };

    /// <summary>
    /// A single service instance is shared by LoadAsync and SaveAsync.
    /// </summary>
    private readonly IBaseCrudService<SelectParameterNoModel> _crud = UiExts.GetCrudService<SelectParameterNoModel>();

    /// <summary>
    /// Ключ списка в select_parameters.
    /// </summary>
    public string ReportName { get; set; }

    /// <summary>
    /// Выбранные реквизиты в порядке вывода.
    /// </summary>
    public BindingList<SelectParameterNoModel> Data { get; private set; } = [];

    public SelectParametersControl()
    {
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 90 };
        var addBtn = new Button { Text = "Добавить", Width = 85 };
        var removeBtn = new Button { Text = "Удалить", Width = 85 };
        addBtn.Click += AddBtnOnClick;
        // Rows are removed only from Data; the stored rows go away on the next SaveAsync.
        removeBtn.Click += (_, _) =>
        {
            // The bound items are copied to a list first, so removing them from Data does not
            // change the selection while it is being enumerated.
            foreach (var row in _grid.SelectedRows.Cast<DataGridViewRow>().Select(s => s.DataBoundItem).OfType<SelectParameterNoModel>().ToList())
                Data.Remove(row);
        };
        buttons.Controls.AddRange([addBtn, removeBtn]);
        // The Fill grid is added before the Right-docked panel, so the panel is docked first and
        // the grid fills the space that is left.
        Controls.Add(_grid);
        Controls.Add(buttons);
        Height = 150;
        _grid.DataSource = Data;
    }

    /// <summary>
    /// Колонки списка: наименование и обозначение реквизита в макете.
    /// </summary>
    public void SetColumns()
    {
        _grid.Columns.Clear();
        _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(SelectParameterNoModel.Name), HeaderText = "Наименование", FillWeight = 70 });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(SelectParameterNoModel.Tag), HeaderText = "Обозначение в макете", FillWeight = 30 });
    }

    public async Task LoadAsync()
    {
        var rows = await _crud.GetListAsync($" {nameof(SelectParameterNoModel.ReportName)} = @ReportName ", new { ReportName },
            orderBy: $" {nameof(SelectParameterNoModel.ReportSort)} ");
        // Data is replaced rather than refilled, so it is bound to the grid again; the Remove
        // handler reads Data at click time and so uses the new list.
        Data = new BindingList<SelectParameterNoModel>(rows);
        _grid.DataSource = Data;
    }

    /// <summary>
    /// Приводит строки отчета в базе к текущему списку: удаляет лишние, добавляет новые и
    /// сохраняет порядок.
    /// </summary>
    public async Task SaveAsync()
    {
        try
        {
            // Stored rows whose Id is no longer in Data are deleted, for example rows removed with
            // the Remove button.
            var saved = await _crud.GetListAsync($" {nameof(SelectParameterNoModel.ReportName)} = @ReportName ", new { ReportName });
            foreach (var row in saved.Where(w => Data.All(a => a.Id != w.Id)))
                await _crud.DeleteAsync(row.Id);

            for (var i = 0; i < Data.Count; i++)
            {
                var row = Data[i];
                row.ReportName = ReportName;
                // The sort order is the row's current index. With [A (Id 5), new B], A is updated
                // with sort 0 and B is inserted with sort 1.
                row.ReportSort = i;
                if (row.Id > 0)
                    await _crud.UpdateAsync(row);
                else
                    row.Id = await _crud.InsertAsync(row);
            }
        }
        catch (Exception e)
        {
            Program.Log.Error(e);
            XtraMessageBox.Show(e.Message, "Реквизиты отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private async void AddBtnOnClick(object sender, EventArgs e)
    {
        try
        {
            var parameters = await UiExts.GetCrudService<ParameterModel>().GetListAsync(orderBy: $" {nameof(ParameterModel.Name)} ");
            var form = new ChooseItemForm<ParameterModel>(parameters, true) { Text = "Выбор реквизитов" };
            if (form.ShowDialog() != DialogResult.OK)
                return;

            // Null picks and requisites whose ParameterId is already in Data are skipped. The
            // filter is evaluated lazily as Data grows, so a requisite picked twice in one dialog
            // is added only once.
            foreach (var parameter in form.Result.Where(w => w != null && Data.All(a => a.ParameterId != w.Id)))
            {
                Data.Add(new SelectParameterNoModel
                {
                    ParameterId = parameter.Id,
                    Name = parameter.Name,
                    Tag = parameter.Tag,
                    Type = parameter.Type,
                    ReportName = ReportName
                });
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Реквизиты отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
