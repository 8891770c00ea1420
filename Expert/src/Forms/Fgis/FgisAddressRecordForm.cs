/*
 * Edits an FgisAddressModel through FgisAddressesService and ties its address lookup to its
 * laboratory lookup. After load, both lookups fetch data only when their popup opens. The address
 * lookup starts with a condition that matches no rows. For an existing record it is narrowed to
 * the stored laboratory, and the laboratory change handler narrows it again whenever the
 * laboratory changes.
 */
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;

namespace Expert.Forms.Fgis;

public class FgisAddressRecordForm : BaseRecordForm<FgisAddressModel>
{
    public FgisAddressRecordForm(BaseRecordFormOptions? parameters = null) : base(new FgisAddressesService(), parameters)
    {
    }

    public FgisAddressRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new FgisAddressesService(), id, parameters)
    {
    }

    public FgisAddressRecordForm(FgisAddressModel? record, BaseRecordFormOptions? parameters = null) : base(new FgisAddressesService(), record, parameters)
    {
    }

    protected override Task AfterFormOnLoad()
    {
        BaseSearchLookUpEdit<LaboratoryModel> laboratoryCtrl = DataLayout.GetLookup<LaboratoryModel>("LaboratoryId");
        BaseSearchLookUpEdit<LaboratoryAddressModel> addressCtrl = DataLayout.GetLookup<LaboratoryAddressModel>("LaboratoryAddressId");

        laboratoryCtrl.Options.LoadDataOnPopup = true;
        addressCtrl.Options.LoadDataOnPopup = true;
        // The condition 1=0 is always false, so a new record offers no addresses until a
        // laboratory is chosen.
        addressCtrl.Options.QueryConditions = " 1=0 ";

        // Only a saved record (Id above zero) has a laboratory to filter by; for a new or null
        // Record the empty condition stays in place.
        if (Record is { Id: > 0 })
        {
            addressCtrl.Options.QueryConditions = " LaboratoryId = @LaboratoryId ";
            addressCtrl.Options.QueryParameters.AddOrUpdate("LaboratoryId", Record.LaboratoryId);
        }

        laboratoryCtrl.EditValueChanged += async (sender, _) =>
        {
            if (sender is not BaseSearchLookUpEdit<LaboratoryModel> ctrl)
            {
                return;
            }

            // Choosing a different laboratory narrows the addresses to it, clears the chosen one
            // and reloads them immediately.
            addressCtrl.Options.QueryConditions = " LaboratoryId = @LaboratoryId ";
            addressCtrl.Options.QueryParameters.AddOrUpdate("LaboratoryId", ctrl.EditValue);
            addressCtrl.EditValue = null;
            await addressCtrl.LoadDataAsync();
        };

        return base.AfterFormOnLoad();
    }
}
