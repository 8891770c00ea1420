/*
 * Edits a StaffModel through a caller-supplied CRUD service, allowing two file types and turning
 * NameRod, NameShort and NameShortRod into button editors. Each button derives its field from
 * NameFull with the name helpers from Expert.Utils and writes the result straight into Record,
 * replacing what was there. When the record is missing or NameFull is blank, the button does
 * nothing.
 */
#region

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Expert.Controls;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;

#endregion

namespace Expert.Forms.Refs;

public class StaffRecordForm : BaseRecordForm<StaffModel>
{
    public StaffRecordForm(IBaseCrudService<StaffModel> crud,
        BaseRecordFormOptions? parameters = null) : base(crud, parameters)
    {
    }

    public StaffRecordForm(IBaseCrudService<StaffModel> crud, int id,
        BaseRecordFormOptions? parameters = null) : base(crud, id, parameters)
    {
    }

    public StaffRecordForm(IBaseCrudService<StaffModel> crud, StaffModel record,
        BaseRecordFormOptions? parameters = null) : base(crud, record, parameters)
    {
    }

    protected override void SetDataLayout()
    {
        Options ??= new BaseRecordFormOptions();
        Options.CustomControls ??= new Dictionary<string, BaseRecordFormControl>();
        // No DefaultFileType is set here, and only Фотография and Факсимиле may be attached.
        Options.FilesParameters = new BaseRecordFormFilesParameters
        {
            HasFiles = true,
            AvailableFileTypeNames =
            [
                FileType.Фотография,
                FileType.Факсимиле
            ]
        };

        var btnEditNameRod = new ButtonEdit { ToolTip = "Просклонять ФИО в род.падеж" };
        btnEditNameRod.ButtonClick += BtnNameRodEditOnButtonClick;
        Options.CustomControls.Add("NameRod", new BaseRecordFormControl { Control = btnEditNameRod });

        var btnEditNameShort = new ButtonEdit { ToolTip = "Получить инициалы и фамилию" };
        btnEditNameShort.ButtonClick += BtnNameShortEditOnButtonClick;
        Options.CustomControls.Add("NameShort", new BaseRecordFormControl { Control = btnEditNameShort });

        var btnEditNameShortRod = new ButtonEdit { ToolTip = "Получить инициалы и фамилию в род.падеже" };
        btnEditNameShortRod.ButtonClick += BtnNameShortRodEditOnButtonClick;
        Options.CustomControls.Add("NameShortRod", new BaseRecordFormControl { Control = btnEditNameShortRod });


        base.SetDataLayout();
    }

    /// <summary>
    /// Order matters: the full name is declined first and the declined result is then shortened.
    /// NameShortRod is therefore the short form of the declined name, not a declension of
    /// NameShort.
    /// </summary>
    private void BtnNameShortRodEditOnButtonClick(object? sender, ButtonPressedEventArgs e)
    {
        if (Record == null) return;
        if (string.IsNullOrWhiteSpace(Record.NameFull)) return;
        var gender = Record.NameFull.GetGenderByPersonName();
        var nameRod = Record.NameFull.PersonNameDeclensionRod(gender);
        Record.NameShortRod = nameRod.GetShortPersonName(false);
    }

    /// <summary>
    /// Shortens NameFull directly, using the same flag as the NameShortRod button.
    /// </summary>
    private void BtnNameShortEditOnButtonClick(object? sender, ButtonPressedEventArgs e)
    {
        if (Record == null) return;
        if (string.IsNullOrWhiteSpace(Record.NameFull)) return;
        Record.NameShort = Record.NameFull.GetShortPersonName(false);
    }

    /// <summary>
    /// Uses the same steps as the position form's button, but reads NameFull instead of Name.
    /// </summary>
    private void BtnNameRodEditOnButtonClick(object? sender, ButtonPressedEventArgs e)
    {
        if (Record == null) return;
        if (string.IsNullOrWhiteSpace(Record.NameFull)) return;
        var gender = Record.NameFull.GetGenderByPersonName();
        Record.NameRod = Record.NameFull.PersonNameDeclensionRod(gender);
    }
}
