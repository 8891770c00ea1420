/*
 * Builds a lookup query for address objects at one level. It fixes the returned fields and the
 * sort, always filters by level, ActStatus and parent ids, then adds one search filter chosen by
 * searchField. Attribute names are looked up from FiasAddrObjModel properties through
 * GetJsonProperty instead of being written as literals.
 */
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request.Address;

public class FiasAddrObjRequestModel : NsiRequestModel
{
    public FiasAddrObjRequestModel(FiasAddrObjAoLevel aoLevel, List<string>? parentId = null, FiasAddrObjSearchField searchField = FiasAddrObjSearchField.Name, string? search = null)
        : base()
    {
        // A limit of 999999999 asks for all matches in one page instead of paging.
        Limit = 999999999;
        Sort = typeof(FiasAddrObjModel).GetJsonProperty(nameof(FiasAddrObjModel.OffName));
        Fields = new List<string>
        {
            "id",
            "offname",
            "actStatus",
            "aolevel",
            "parentId",
            "shortname",
            "regionCode",
            "masterId",
            "postcode"
        };
        // A null or empty parentId is sent as an empty list, so the In filter on parent ids is
        // always present.
        Attrs =
        [
            new NsiAttrModel
            {
                Name = typeof(FiasAddrObjModel).GetJsonProperty(nameof(FiasAddrObjModel.AoLevel)),
                Operation = NsiOperation.Equal,
                Value = (int)aoLevel
            },
            new NsiAttrModel
            {
                Name = typeof(FiasAddrObjModel).GetJsonProperty(nameof(FiasAddrObjModel.ActStatus)),
                Operation = NsiOperation.In,
                Value = 1
            },
            new NsiAttrModel
            {
                Name = typeof(FiasAddrObjModel).GetJsonProperty(nameof(FiasAddrObjModel.ParentId)),
                Operation = NsiOperation.In,
                Value = parentId == null || parentId.Count == 0 ? new List<string>() : parentId
            }
        ];
        // Name search uses Like on OffName and Id search uses Equal on Id; a null search becomes
        // an empty string in both.
        if (searchField == FiasAddrObjSearchField.Name)
        {
            Attrs.Add(new NsiAttrModel
            {
                Name = typeof(FiasAddrObjModel).GetJsonProperty(nameof(FiasAddrObjModel.OffName)),
                Operation = NsiOperation.Like,
                Value = search ?? string.Empty
            });
        }
        else if (searchField == FiasAddrObjSearchField.Id)
        {
            Attrs.Add(new NsiAttrModel
            {
                Name = typeof(FiasAddrObjModel).GetJsonProperty(nameof(FiasAddrObjModel.Id)),
                Operation = NsiOperation.Equal,
                Value = search ?? string.Empty
            });
        }
        else
        {
            // Any other enum value, such as a cast integer, throws before the request can be used.
            throw new ArgumentOutOfRangeException(nameof(searchField));
        }
    }
}
