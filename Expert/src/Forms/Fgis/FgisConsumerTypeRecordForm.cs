/*
 * Edits an FgisConsumerTypeModel through FgisConsumerTypesService and shows its ClaimTypes field
 * with a ClaimTypesCheckedComboBoxEdit instead of the default editor. SetDataLayout registers that
 * control before the base layout is built.
 */
using Expert.Controls;
using Expert.Controls.CheckedComboBox;
using Expert.Services;
using ExpertModels.Fgis;

namespace Expert.Forms.Fgis;

public class FgisConsumerTypeRecordForm : BaseRecordForm<FgisConsumerTypeModel>
{
    private readonly ClaimTypesCheckedComboBoxEdit _claimTypes = new();

    public FgisConsumerTypeRecordForm(BaseRecordFormOptions? parameters = null) : base(new FgisConsumerTypesService(), parameters)
    {
    }

    public FgisConsumerTypeRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new FgisConsumerTypesService(), id, parameters)
    {
    }

    public FgisConsumerTypeRecordForm(FgisConsumerTypeModel? record, BaseRecordFormOptions? parameters = null) : base(new FgisConsumerTypesService(), record, parameters)
    {
    }

    protected override void SetDataLayout()
    {
        // Options is null when no parameters were passed to the constructor.
        Options ??= new BaseRecordFormOptions();
        Options.CustomControls ??= new();

        // Removing first means a ClaimTypes entry already present in the options is replaced by
        // this form's control instead of added twice.
        Options.CustomControls.Remove("ClaimTypes");
        Options.CustomControls.Add("ClaimTypes", new BaseRecordFormControl { Control = _claimTypes });
        base.SetDataLayout();
    }
}
