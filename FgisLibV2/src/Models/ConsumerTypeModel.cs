/*
 * Describes one consumer type entry from JSON; unlike BaseModel subclasses it keeps Id as a string
 * and declares its own PropertyChanged event, which the weaver attribute wires to property
 * setters.
 */
using Newtonsoft.Json;
using PropertyChanged;
using System.ComponentModel;

namespace FgisLibV2.Models
{
    [AddINotifyPropertyChangedInterface]
    public class ConsumerTypeModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        [JsonProperty("masterId")]
        public string MasterId { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("sortIndex")]
        public int SortIndex { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
