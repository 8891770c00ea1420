/*
 * Parameter list control for BrokerParameterModel rows; all behaviour comes from the generic base.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class BrokerParametersControl : ParametersListControl<BrokerParameterModel>
	{
		public BrokerParametersControl(BaseRecordFormParametersOptions options) : base(options)
		{
		}
	}
}
