/*
 * Edits a StaffPlanModel through StaffPlanService, binding ClaimTypes and ConfigTypes to checked
 * combo boxes through their EditValue.
 */
#region

using Expert.Controls;
using Expert.Controls.CheckedComboBox;
using Expert.Services;
using ExpertModels.Laboratory;

#endregion

namespace Expert.Forms.Refs;

public class StaffPlanRecordForm : BaseRecordForm<StaffPlanModel>
{
    /// <summary>
    /// Created once per form and reused for the ClaimTypes and ConfigTypes entries each time the
    /// layout is set.
    /// </summary>
    private readonly ClaimTypesCheckedComboBoxEdit _claimTypes = new();
    private readonly VehicleConfigTypesCheckedComboBoxEdit _configTypes = new();

    public StaffPlanRecordForm(BaseRecordFormOptions? parameters = null) :
        base(new StaffPlanService(), parameters) { }

    public StaffPlanRecordForm(int id, BaseRecordFormOptions? parameters = null) :
        base(new StaffPlanService(), id, parameters) { }

    public StaffPlanRecordForm(StaffPlanModel record, BaseRecordFormOptions? parameters = null) :
        base(new StaffPlanService(), record, parameters) { }

    protected override void SetDataLayout()
    {
        Options ??= new BaseRecordFormOptions();
        Options.CustomControls ??= new Dictionary<string, BaseRecordFormControl>();

        // Removing first lets the entry replace one under the same key, whether it came from
        // passed-in options or an earlier run of this method, instead of clashing with Add.
        Options.CustomControls.Remove("ConfigTypes");
        Options.CustomControls.Remove("ClaimTypes");

        Options.CustomControls.Add("ClaimTypes",
            new BaseRecordFormControl { PropertyName = "EditValue", Control = _claimTypes });

        Options.CustomControls.Add("ConfigTypes",
            new BaseRecordFormControl { PropertyName = "EditValue", Control = _configTypes });


        base.SetDataLayout();
    }
}
