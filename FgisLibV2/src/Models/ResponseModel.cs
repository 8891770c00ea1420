/*
 * Generic JSON reply envelope. If the size, items or total keys are absent, they stay null, not 0
 * or an empty list.
 */
using Newtonsoft.Json;

namespace FgisLibV2.Models
{
    public class ResponseModel<T>
    {
        [JsonProperty("size")]
        public int? Size { get; set; }

        [JsonProperty("items")]
        public List<T>? Items { get; set; }

        [JsonProperty("total")]
        public int? Total { get; set; }
    }
}
