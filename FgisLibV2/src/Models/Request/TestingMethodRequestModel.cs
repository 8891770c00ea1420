/*
 * Preset NSI query for testing methods: sorted by "id", first 50 records, one search row over name
 * and docDesignation, and two Equal filters.
 */
namespace FgisLibV2.Models.Request;

public class TestingMethodRequestModel : NsiRequestModel
{
    public TestingMethodRequestModel()
    {
        Limit = 50;
        Offset = 0;
        Sort = "id";
        Columns =
        [
            new NsiColumnSearchModel()
            {
                Names =
                [
                    "name",
                    "docDesignation"
                ],
                Search = ""
            }
        ];
        Attrs =
        [
            new NsiAttrModel()
            {
                // Field names here are string literals. Both filters serialize with operation "=":
                // isMethodik must be true and isUndatedVersion must be false.
                Name = "isMethodik",
                Operation = NsiOperation.Equal,
                Value = true
            },
            new NsiAttrModel()
            {
                Name = "isUndatedVersion",
                Operation = NsiOperation.Equal,
                Value = false
            }
        ];
    }
}
