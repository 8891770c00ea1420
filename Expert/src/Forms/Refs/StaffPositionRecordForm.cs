/*
 * Edits a StaffPositionModel through a CRUD service supplied by the caller. The NameRod field gets
 * a button editor that fills it from Name. Clicking the button derives a gender from Name and
 * stores the declined form produced with that gender.
 */
#region

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Expert.Controls;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Laboratory;

#endregion

namespace Expert.Forms.Refs;

public class StaffPositionRecordForm : BaseRecordForm<StaffPositionModel>
{
    public StaffPositionRecordForm(IBaseCrudService<StaffPositionModel> crud,
        BaseRecordFormOptions? parameters = null) : base(crud, parameters)
    {
    }

    public StaffPositionRecordForm(IBaseCrudService<StaffPositionModel> crud, int id,
        BaseRecordFormOptions? parameters = null) : base(crud, id, parameters)
    {
    }

    public StaffPositionRecordForm(IBaseCrudService<StaffPositionModel> crud, StaffPositionModel record,
        BaseRecordFormOptions? parameters = null) : base(crud, record, parameters)
    {
    }

    protected override void SetDataLayout()
    {
        // This ButtonEdit takes the place of the default NameRod editor, and its tooltip is shown
        // as written.
        var btnEdit = new ButtonEdit { ToolTip = "Просклонять в род.падеж" };
        btnEdit.ButtonClick += BtnEditOnButtonClick;

        Options ??= new BaseRecordFormOptions();
        Options.CustomControls ??= new Dictionary<string, BaseRecordFormControl>();

        Options.CustomControls.Add("NameRod", new BaseRecordFormControl { Control = btnEdit });
        base.SetDataLayout();
    }

    /// <summary>
    /// Does nothing when there is no record or Name is blank. Otherwise it overwrites any NameRod
    /// already typed, passing the gender result into the declension call.
    /// </summary>
    private void BtnEditOnButtonClick(object? sender, ButtonPressedEventArgs e)
    {
        if (Record == null) return;
        if (string.IsNullOrWhiteSpace(Record.Name)) return;
        var gender = Record.Name.GetGenderByPersonName();
        Record.NameRod = Record.Name.PersonNameDeclensionRod(gender);
    }
}
