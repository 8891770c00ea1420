/*
 * Parameter list control for VehicleBrandParameterModel rows; all behaviour comes from the generic
 * base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class VehicleBrandParametersControl : ParametersListControl<VehicleBrandParameterModel>
	{
		public VehicleBrandParametersControl(BaseRecordFormParametersOptions options) : base(options)
		{
		}
	}
}
