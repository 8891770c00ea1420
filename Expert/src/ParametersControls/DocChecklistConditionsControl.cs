/*
 * Condition list control for DocChecklistConditionModel rows; all behaviour comes from the generic
 * base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class DocChecklistConditionsControl : ParametersListControl<DocChecklistConditionModel>
	{
		public DocChecklistConditionsControl(BaseRecordFormParametersOptions options) : base(options) { }
	}
}
