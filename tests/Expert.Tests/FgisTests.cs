using FgisLibV2;
using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Protocol;
using FgisLibV2.Models.Request;
using FgisLibV2.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Expert.Tests;

public class FgisTests
{
    [Fact]
    public async Task ConsumerTypes_ComeFromTheShippedDataFile()
    {
        // As FgisBiApi.MakeConsumerTypeAsync asks: NsiApiCached over NsiApi, reading
        // FgisLocalData/CustomerTypes.json beside FgisLibV2.dll.
        var api = new FgisApiCached(new FgisApi("fgis.fsa.gov.ru", null), 60d, 50000L);
        foreach (var pair in FgisConstants.ConsumerTypesDic)
        {
            var type = await api.Nsi.GetConsumerTypeAsync(pair.Key);
            Assert.Equal(pair.Value, type.Id);
            Assert.False(string.IsNullOrWhiteSpace(type.Name));
        }
        Assert.Equal("Индивидуальный предприниматель", (await api.Nsi.GetConsumerTypeAsync(ConsumerBiType.ИП)).Name);
    }

    [Fact]
    public void ObjectTypeRequest_SerializesAsTheRegistryExpects()
    {
        // Built as FgisBiApi.MakeObjectTypeAsync builds it and serialized as CommonApi posts it.
        var request = new ObjectTypeRequestModel
        {
            Limit = 1,
            Attrs =
            {
                new NsiAttrModel
                {
                    Name = nameof(ObjectTypeModel.Id).GetJsonProperty(typeof(ObjectTypeModel)),
                    Operation = NsiOperation.Equal,
                    Value = 1
                }
            }
        };
        Assert.Equal(
            "{\"offset\":0,\"limit\":1,\"attrs\":[{\"name\":\"isUsedForTestReport\",\"operation\":\"=\",\"value\":1}," +
            "{\"name\":\"id\",\"operation\":\"=\",\"value\":1}],\"columns\":[{\"names\":[\"name\"],\"search\":\"\"}]}",
            JsonConvert.SerializeObject(request));
    }

    [Fact]
    public void ProtocolDates_AreWrittenInTheRegistryFormat()
    {
        var requisites = new RequisitesModel
        {
            ProtocolDate = new DateTime(2024, 5, 6, 14, 30, 0).Trunc(),
            ResearchStartDate = ((DateTime?)new DateTime(2024, 5, 3, 9, 0, 0)).Trunc(),
            ResearchEndDate = null
        };
        var json = JsonConvert.SerializeObject(requisites);
        Assert.Contains("\"protocolDate\":\"2024-05-06T00:00:00.000Z\"", json);
        Assert.Contains("\"researchStartDate\":\"2024-05-03T00:00:00.000Z\"", json);
        Assert.Contains("\"researchEndDate\":null", json);
    }
}
