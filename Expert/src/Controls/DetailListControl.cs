/*
 * Shows the child records of one master record, filtered on a foreign-key column, and stays
 * disabled with a hint until a saved master id arrives. LoadAsync sets the filter and the
 * foreign-key default, then loads. FillAsync only shows the waiting state, and SaveAsync does
 * nothing.
 */
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using Expert.Utils;
using ExpertModels;

namespace Expert.Controls;

public class DetailListControl<TChild> : BaseListControl<TChild>, Services.Interfaces.IRecordFormAddService where TChild : BaseModel
{
    private const string WaitForMasterHint = "Сохраните запись, чтобы добавить";
    private const string RegisterHint = "Записи появятся после проведения документов";
    private readonly string _foreignKeyProperty;

    [DefaultValue("")]
    public string LogicalName { get; set; }

    public event EventHandler ListChanged;

    public DetailListControl(string foreignKeyProperty, BaseListFormOptions<TChild> options) : base(options)
    {
        _foreignKeyProperty = foreignKeyProperty;
    }

    public async Task LoadAsync(int masterId, IDbTransaction transaction = null)
    {
        // Zero or negative ids mean the master is not saved yet, so the list is disabled instead
        // of queried.
        if (masterId <= 0)
        {
            ShowWaitForMaster();
            return;
        }

        Options.RecordDefaultValues.AddOrUpdate(_foreignKeyProperty, masterId);
        // The property name is written into the condition text, while the id is passed as a
        // parameter. For example, property DocId with master 5 gives "DocId = @masterId" bound to
        // 5.
        SetConditions($" {_foreignKeyProperty} = @masterId ", new { masterId });
        Enabled = true;
        Lbl.Visible = false;
        ApplyPanelLayout();
        await LoadDataAsync(transaction: transaction);
    }

    public Task FillAsync(int? initialRecord = default, IDbTransaction transaction = null)
    {
        ShowWaitForMaster();
        return Task.CompletedTask;
    }

    public Task SaveAsync(int masterId, IDbTransaction transaction = null)
    {
        return Task.CompletedTask;
    }

    public void SetFillParametersAction(Func<ParameterFillListControlFillPayload> action) { }

    /// <summary>
    /// Only ever turns editing off; passing true leaves the current options unchanged.
    /// </summary>
    public void SetEditable(bool editable)
    {
        if (editable)
        {
            return;
        }

        Options.Editable = false;
        Options.AllowCreate = false;
        Options.AllowCopy = false;
        Options.ShowDeleteButton = false;
        ApplyPanelLayout();
    }

    private void ShowWaitForMaster()
    {
        Enabled = false;
        Lbl.Visible = true;
        // Lists that allow creation ask the user to save the master first; the others say records
        // appear after documents are posted.
        Lbl.Text = Options.AllowCreate ? WaitForMasterHint : RegisterHint;
        ApplyPanelLayout();
    }
}
