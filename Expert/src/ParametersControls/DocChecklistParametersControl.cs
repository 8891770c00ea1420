/*
 * Parameter list control for DocChecklistParameterModel rows; all behaviour comes from the generic
 * base control.
 */
using Expert.Controls;
using ExpertModels.Parameters;

namespace Expert.ParametersControls
{
    public class DocChecklistParametersControl : ParametersListControl<DocChecklistParameterModel>
    {
        public DocChecklistParametersControl(BaseRecordFormParametersOptions options) : base(options) { }
    }
}
