/*
 * Presets a NormDocModel request with Limit 50, Offset 0 and a sort by Id, adding no columns or
 * filters, unlike MeasuredNormDocRequestModel.
 */
using FgisLibV2.Models.Nsi;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request
{
    public class NormDocRequestModel : NsiRequestModel
    {
        public NormDocRequestModel()
        {
            this.Limit = 50;
            this.Offset = 0;

            this.Sort = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.Id));
        }
    }
}
