/*
 * Queries houses under the given parent ids that are current on one date.
 */
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request.Address;

public class FiasHouseRequestModel : NsiRequestModel
{
    public FiasHouseRequestModel(List<string> parentId, DateTime? dated = null)
        : base()
    {
        // The cut-off is dated, or the local current time when omitted, written as dd.MM.yyyy.
        // That same string bounds both ranges below, so StartDate must fall between 01.01.0001 and
        // it, and EndDate between it and 01.01.2999.
        var dateStr = (dated ?? DateTime.Now).ToString("dd.MM.yyyy");
        Limit = 999999999;
        Attrs =
        [
            new NsiAttrModel
            {
                Name = typeof(FiasHouseModel).GetJsonProperty(nameof(FiasHouseModel.ParentId)),
                Operation = NsiOperation.In,
                Value = parentId
            },
            new NsiAttrModel
            {
                Name = typeof(FiasHouseModel).GetJsonProperty(nameof(FiasHouseModel.StartDate)),
                Operation = NsiOperation.Between,
                Value = new [] { "01.01.0001", dateStr }
            },
            new NsiAttrModel
            {
                Name = typeof(FiasHouseModel).GetJsonProperty(nameof(FiasHouseModel.EndDate)),
                Operation = NsiOperation.Between,
                Value = new [] { dateStr, "01.01.2999" }
            }
        ];
    }
}
