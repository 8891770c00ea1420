/*
 * Parameter list control for VehicleModelParameterModel rows; all behaviour comes from the generic
 * base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class VehicleModelParametersControl : ParametersListControl<VehicleModelParameterModel>
	{
		public VehicleModelParametersControl(BaseRecordFormParametersOptions options) : base(options)
		{
		}
	}
}
