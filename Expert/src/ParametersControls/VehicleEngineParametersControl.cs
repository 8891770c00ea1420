/*
 * Parameter list control for VehicleEngineParameterModel rows; all behaviour comes from the
 * generic base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class VehicleEngineParametersControl : ParametersListControl<VehicleEngineParameterModel>
	{
		public VehicleEngineParametersControl(BaseRecordFormParametersOptions options) : base(options) { }
	}
}
