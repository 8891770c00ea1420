/*
 * Carries a house entry for a protocol address; PostCode is JsonIgnore, so it never goes to or
 * comes from JSON, unlike the other five properties.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace FgisLibV2.Models.Request.Protocol;

public class ProtocolFiasHouseModel : INotifyPropertyChanged
{
	[JsonProperty("id")]
	public string Id { get; set; }
	
	[JsonProperty("name")]
	public string Name { get; set; }
	
	[JsonProperty("strStatus")]
	public int? StrStatus { get; set; }
	
	[JsonProperty("possession")]
	public int? Possession { get; set; }
	
	[JsonProperty("nsiName")]
	public string Nsiname { get; set; }

    [JsonIgnore]
	public string PostCode { get; set; }

    public event PropertyChangedEventHandler? PropertyChanged;
}
