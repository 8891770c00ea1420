/*
 * Requests every OKSM record whose IsActual flag equals true, with a limit of 999999999 so results
 * come in one page.
 */
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request.Address;

public class OksmRequestModel : NsiRequestModel
{
    public OksmRequestModel() : base()
    {
        Limit = 999999999;
        Attrs =
        [
            new NsiAttrModel
            {
                Name = typeof(OksmModel).GetJsonProperty(nameof(OksmModel.IsActual)),
                Operation = NsiOperation.Equal,
                Value = true
            }
        ];
    }
}
