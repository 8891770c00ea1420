/*
 * Record form for equipment-owner documents, with a new DocEquipmentOwnersService supplied by each
 * constructor. After the form loads, the ChangeAddress flag controls the LaboratoryAddressId
 * editor. The address can be edited only while the flag is true.
 */
using Expert.Controls;
using Expert.Services;
using Expert.Services.Interfaces;
using ExpertModels.Documents;

namespace Expert.Forms.Docs;

public class DocEquipmentOwnersRecordForm : BaseRecordForm<DocEquipmentOwnerModel>
{
    public DocEquipmentOwnersRecordForm(BaseRecordFormOptions parameters = null)
        : base(new DocEquipmentOwnersService(), parameters) { }

    public DocEquipmentOwnersRecordForm(int id, BaseRecordFormOptions parameters = null)
        : base(new DocEquipmentOwnersService(), id, parameters) { }

    public DocEquipmentOwnersRecordForm(DocEquipmentOwnerModel record, BaseRecordFormOptions parameters = null)
        : base(new DocEquipmentOwnersService(), record, parameters) { }

    protected override Task AfterFormOnLoad()
    {
        //если чекбокс смены адреса не отмечен - то адрес неактивен
        var flag = DataLayout.GetControlByFieldName("ChangeAddress") as DevExpress.XtraEditors.BaseEdit;
        var address = DataLayout.GetControlByFieldName("LaboratoryAddressId") as DevExpress.XtraEditors.BaseEdit;

        // If either field is missing from the layout or is not a BaseEdit, the link is skipped and
        // the address keeps its default state.
        if (flag != null && address != null)
        {
            EventHandler f = (s, e) =>
            {
                // The pattern match treats a null or non-bool EditValue as false, so an empty flag
                // locks the address.
                bool turn = flag.EditValue is bool eb && eb;
                address.Properties.ReadOnly = !turn;
                address.ReadOnly = !turn;
                address.Enabled = turn;
            };

            flag.EditValueChanged += f;
            // Calling the handler once applies the starting state at once, because
            // EditValueChanged only fires on later edits; the handler ignores its arguments, so
            // passing nulls is fine.
            f.Invoke(null, null);
        }

        return base.AfterFormOnLoad();
    }
}
