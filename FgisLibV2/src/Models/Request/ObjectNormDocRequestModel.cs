/*
 * Preset NSI query for normative documents: the constructor fills paging, sort, one search row and
 * attribute filters. Fields stays null, so the base class's NullValueHandling.Ignore leaves it out
 * of the JSON.
 */
using FgisLibV2.Models.Nsi;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request;

public class ObjectNormDocRequestModel : NsiRequestModel
{
    public ObjectNormDocRequestModel()
    {
        // Offset 0 with limit 50 asks for the first 50 records.
        Limit = 50;
        Offset = 0;
        Sort = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.Id));
        Columns =
        [
            new NsiColumnSearchModel()
            {
                Names =
                [
                    typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.Name)),
                    typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.DocDesignation))
                ],
                Search = ""
            }
        ];
        Attrs =
        [
            new NsiAttrModel()
            {
                // The status filter uses In, serialized as "in", with a six-value array; the
                // requirement filter uses Equal, serialized as "=".
                Name = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.DocStatusId)),
                Operation = NsiOperation.In,
                Value = new [] { 1, 2, 3, 7, 9, 11 }
            },
            new NsiAttrModel()
            {
                Name = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.IsRequirement)),
                Operation = NsiOperation.Equal,
                Value = true
            }
        ];
    }
}
