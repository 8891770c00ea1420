/*
 * Edits system option records in the shared record form, titled with the model's business name and
 * with no way to delete.
 */
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels;

namespace Expert.Forms;

public class SysOptionsRecordForm : BaseRecordForm<SysOptionModel>
{
    public SysOptionsRecordForm() : base(new SysOptionsCrudService(), 1, new BaseRecordFormOptions())
    {
    }
    protected override void SetTitle()
    {
        var businessName = UiExts.GetBusinessName(typeof(SysOptionModel))!;

        Text = businessName;
    }
    protected override void SetToolbar()
    {
        // Base setup runs first so the delete-button settings below are applied last and take
        // effect.
        base.SetToolbar();

        DeleteBtn.Enabled = false;
        DeleteBtn.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
    }
}
