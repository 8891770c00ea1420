/*
 * Edits a single gauge check record through a new GaugeChecksService, starting from an empty
 * record, an id, or an existing model. After loading, a record linked to a header becomes
 * read-only, with saving and deleting disabled.
 */
namespace Expert.Forms.Refs;

using System.Threading.Tasks;
using DevExpress.XtraLayout;
using ExpertModels.Laboratory;
using Expert.Controls;
using Expert.Services;

public class GaugeCheckRecordForm : BaseRecordForm<GaugesCheckModel>
{
    public GaugeCheckRecordForm(BaseRecordFormOptions? parameters = null) : base(new GaugeChecksService(), parameters)
    {
    }

    public GaugeCheckRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new GaugeChecksService(), id, parameters)
    {
    }

    public GaugeCheckRecordForm(GaugesCheckModel record, BaseRecordFormOptions? parameters = null) : base(new GaugeChecksService(), record, parameters)
    {
    }

    protected override Task AfterFormOnLoad()
    {
        var item = Record;
        // A positive HeaderId locks the form; a null Record or a HeaderId of zero or less leaves
        // it editable.
        if (item is { HeaderId: > 0 })
        {
            DataLayout.OptionsView.IsReadOnly = DevExpress.Utils.DefaultBoolean.True;
            SaveBtn.Enabled = false;
            DeleteBtn.Enabled = false;
        }

        return base.AfterFormOnLoad();
    }
}
