/*
 * Parameter list control for VehicleFrameParameterModel rows; all behaviour comes from the generic
 * base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class VehicleFrameParametersControl : ParametersListControl<VehicleFrameParameterModel>
	{
		public VehicleFrameParametersControl(BaseRecordFormParametersOptions options) : base(options) { }
	}
}
