/*
 * Presets an NSI request for employee functions with Limit 50, Offset 0 and a sort key built by
 * GetJsonProperty from EmployeeFunctionModel.Id.
 */
using FgisLibV2.Models.Nsi;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request
{
    public class EmployeeFunctionRequestModel : NsiRequestModel
    {
        public EmployeeFunctionRequestModel()
        {
            this.Limit = 50;
            this.Offset = 0;

            this.Sort = typeof(EmployeeFunctionModel).GetJsonProperty(nameof(EmployeeFunctionModel.Id));
        }
    }
}
