/*
 * Holds a protocol date range; both ends are serialized through ProtocolDateTimeConverter, which
 * receives the format string yyyy-MM-dd as its constructor argument.
 */
using FgisLibV2.Utils;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Request.Protocol;

public class ProtocolDateRangeModel
{
	[JsonProperty("startDate")]
	[Display(Name = "Дата начала")]
	[JsonConverter(typeof(ProtocolDateTimeConverter), "yyyy-MM-dd")]
    public DateTime StartDate { get; set; }
	
	[JsonProperty("endDate")]
	[Display(Name = "Дата окончания")]
	[JsonConverter(typeof(ProtocolDateTimeConverter), "yyyy-MM-dd")]
    public DateTime EndDate { get; set; } 
}
