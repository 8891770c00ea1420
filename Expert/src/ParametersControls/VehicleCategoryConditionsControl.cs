/*
 * Condition list control for VehicleCategoryConditionModel rows; its constructor also adds
 * ClaimType to the fields shown in the grid.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class VehicleCategoryConditionsControl : ParametersListControl<VehicleCategoryConditionModel>
    {
        public VehicleCategoryConditionsControl(BaseRecordFormParametersOptions options) : base(options)
        {
            VisibleFields.Add(nameof(VehicleCategoryConditionModel.ClaimType));
        }
    }
}
