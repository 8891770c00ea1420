/*
 * Preset NSI query for object types: first 50 records, one search row over the name field and no
 * Sort, so sort is left out of the JSON.
 */
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request;

public class ObjectTypeRequestModel : NsiRequestModel
{
    public ObjectTypeRequestModel()
    {
        Limit = 50;
        Offset = 0;
        Attrs =
        [
            new NsiAttrModel()
            {
                // The test-report flag is matched with Equal ("=") against the integer 1, not a
                // boolean.
                Name = typeof(ObjectTypeModel).GetJsonProperty(nameof(ObjectTypeModel.IsUsedForTestReport)),
                Operation = NsiOperation.Equal,
                Value = 1
            }
        ];
        Columns =
        [
            new NsiColumnSearchModel
            {
                Names =
                [
                    typeof(ObjectTypeModel).GetJsonProperty(nameof(ObjectTypeModel.Name)),
                ],
                Search = ""
            }
        ];
    }
}
