/*
 * Requests a page of protocols filtered by protocol date, ten rows from offset 0.
 */
using FgisLibV2.Utils;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Request.Protocol;

public class ProtocolListRequestModel : NsiRequestModel
{
    [JsonProperty("protocolDate")]
    [Display(Name = "Диапазон дат протокола")]
    public ProtocolDateRangeModel ProtocolDate { get; set; }
    
    /// <summary>
    /// Without arguments the range runs from today to today, both passed through Trunc.
    /// </summary>
    public ProtocolListRequestModel()
    {
        Limit = 10;
        Offset = 0;
        ProtocolDate = new ProtocolDateRangeModel
        {
            StartDate = DateTime.Now.Trunc(),
            EndDate = DateTime.Now.Trunc()
        };
    }
    
    /// <summary>
    /// Both bounds go through Trunc; a startDate after endDate is not checked here.
    /// </summary>
    public ProtocolListRequestModel(DateTime startDate, DateTime endDate)
    {
        Limit = 10;
        Offset = 0;
        ProtocolDate = new ProtocolDateRangeModel
        {
            StartDate = startDate.Trunc(),
            EndDate = endDate.Trunc()
        };
    }
}
