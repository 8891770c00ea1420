/*
 * Requests with NsiRequestModel defaults only, adding no filters, sort or limit.
 */
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request.Address;

public class AddressTypeRequestModel : NsiRequestModel
{
    public AddressTypeRequestModel() : base()
    {
    }
}
