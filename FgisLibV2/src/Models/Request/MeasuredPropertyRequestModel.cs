/*
 * Presets an NSI request for MeasuredPropertyModel entries with Limit 50, Offset 0, sorting by Id
 * and one search column.
 */
using FgisLibV2.Models.Nsi;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request
{
    public class MeasuredPropertyRequestModel : NsiRequestModel
    {
        public MeasuredPropertyRequestModel()
        {
            this.Limit = 50;
            this.Offset = 0;

            this.Sort = typeof(MeasuredPropertyModel).GetJsonProperty(nameof(MeasuredPropertyModel.Id));

            // A single column entry names only MeasuredPropertyModel.Name, with Search starting as
            // an empty string.
            this.Columns = new List<NsiColumnSearchModel>()
            {
                new NsiColumnSearchModel()
                {
                    Names = new List<string>
                    {
                        typeof(MeasuredPropertyModel).GetJsonProperty(nameof(MeasuredPropertyModel.Name))
                    },
                    Search = ""
                }
            };
        }
    }
}
