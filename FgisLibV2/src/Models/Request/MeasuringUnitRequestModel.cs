/*
 * Presets an NSI request for MeasuringUnitModel entries with Limit 50, Offset 0, sorting by Id and
 * one search column.
 */
using FgisLibV2.Models.Nsi;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request
{
    public class MeasuringUnitRequestModel : NsiRequestModel
    {
        public MeasuringUnitRequestModel()
        {
            this.Limit = 50;
            this.Offset = 0;

            this.Sort = typeof(MeasuringUnitModel).GetJsonProperty(nameof(MeasuringUnitModel.Id));

            // Only the Name column is listed. Search starts as an empty string, and no attribute
            // filters are added.
            this.Columns = new List<NsiColumnSearchModel>()
            {
                new NsiColumnSearchModel()
                {
                    Names = new List<string>
                    {
                        typeof(MeasuringUnitModel).GetJsonProperty(nameof(MeasuringUnitModel.Name))
                    },
                    Search = ""
                }
            };
        }
    }
}
