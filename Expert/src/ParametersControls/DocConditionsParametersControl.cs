/*
 * Parameter list control for DocConditionParameterModel rows; all behaviour comes from the generic
 * base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class DocConditionsParametersControl : ParametersListControl<DocConditionParameterModel>
	{
		public DocConditionsParametersControl(BaseRecordFormParametersOptions options) : base(options) { }
	}
}
