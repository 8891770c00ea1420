/*
 * Requests protocol statuses limited to the four ids listed, sorted by Id, 50 per page.
 */
using FgisLibV2.Models.Protocol;
using FgisLibV2.Utils;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Request.Protocol;

public class ProtocolStatusRequestModel : NsiRequestModel
{
    public ProtocolStatusRequestModel()
    {
        Limit = 50;
        Offset = 0;
        Sort = typeof(ProtocolStatusModel).GetJsonProperty(nameof(ProtocolStatusModel.Id));
        Attrs =
        [
            new NsiAttrModel
            {
                // The In filter takes an int array of the four ids; changing the set means editing
                // this array.
                Name = typeof(ProtocolStatusModel).GetJsonProperty(nameof(ProtocolStatusModel.Id)),
                Operation = NsiOperation.In,
                Value = new[] { 20, 13, 17, 25 }
            }
        ];
        // Adds a single column search over Name whose search text is empty.
        Columns = 
        [
            new NsiColumnSearchModel
            {
                Names = [typeof(ProtocolStatusModel).GetJsonProperty(nameof(ProtocolStatusModel.Name))],
                Search = ""
            }
        ];
    }
}
