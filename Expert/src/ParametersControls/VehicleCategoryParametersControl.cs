/*
 * Parameter list control for VehicleCategoryParameterModel rows; all behaviour comes from the
 * generic base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class VehicleCategoryParametersControl : ParametersListControl<VehicleCategoryParameterModel>
	{
		public VehicleCategoryParametersControl(BaseRecordFormParametersOptions options) : base(options) { }
	}
}
