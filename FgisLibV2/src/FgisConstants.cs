/*
 * Holds fixed values for protocol exchange: a draft protocol status id, a goods object type id,
 * and two lookups that turn the local ConsumerBiType and AddressBiType enum values into string or
 * integer codes.
 */
using FgisLibV2.Models.Bi;

namespace FgisLibV2
{
    public static class FgisConstants
    {
        public const int ProtocolStatusDraftId = 20;
        public const int ObjectTypeGoodsId = 1;

        public static Dictionary<ConsumerBiType, string> ConsumerTypesDic = new()
        {
            { ConsumerBiType.ЮрЛицо, "dic_process_actor_type_1" },
            { ConsumerBiType.ФизЛицо, "dic_process_actor_type_4" },
            { ConsumerBiType.ИП, "dic_process_actor_type_2" },
        };

        public static Dictionary<AddressBiType, int> AddressTypesDic = new()
        {
            { AddressBiType.АдресМестаНахождения, 1 },
            { AddressBiType.АдресМестаЖительства, 2 },
            { AddressBiType.АдресМестаОсуществленияДеятельности, 3 },
        };

    }
}
