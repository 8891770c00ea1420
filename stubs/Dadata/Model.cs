// Stand-in for the Dadata client package's response models: only the fields the program reads,
// named as the service's JSON names them.
using Newtonsoft.Json;

namespace Dadata.Model;

public interface IOutwardEntity
{
    [JsonIgnore] string Name { get; }
}

public interface ICleanEntity
{
    [JsonIgnore] string Name { get; }
}

public class SuggestResponse<T>
{
    public List<Suggestion<T>> suggestions { get; set; } = [];
}

public class Suggestion<T>
{
    public string value { get; set; }
    public string unrestricted_value { get; set; }
    public T data { get; set; }
}

public class ValueItem
{
    public string value { get; set; }
}

public class AddressValue
{
    public string value { get; set; }
}

public class PartyName
{
    public string full_with_opf { get; set; }
    public string short_with_opf { get; set; }
}

public class PartyManagement
{
    public string name { get; set; }
    public string post { get; set; }
}

public class Party
{
    public PartyName name { get; set; }
    public string inn { get; set; }
    public string kpp { get; set; }
    public string ogrn { get; set; }
    public string okpo { get; set; }
    public AddressValue address { get; set; }
    public List<ValueItem> emails { get; set; }
    public List<ValueItem> phones { get; set; }
    public PartyManagement management { get; set; }
}

public class BankName
{
    public string payment { get; set; }
}

public class Bank
{
    public string bic { get; set; }
    public string correspondent_account { get; set; }
    public BankName name { get; set; }
    public AddressValue address { get; set; }
}

/// <summary>
/// Подразделение ФМС, выдавшее паспорт.
/// </summary>
public class FmsUnit : IOutwardEntity
{
    [JsonIgnore] public string Name => "fms_unit";
    public string code { get; set; }
    public string name { get; set; }
}

/// <summary>
/// Стандартизованный адрес.
/// </summary>
public class Address : ICleanEntity
{
    [JsonIgnore] public string Name => "address";
    /// <summary>
    /// Only these address fields are read. Json.NET skips undeclared JSON fields, while the
    /// package's Address declares many more, such as coordinates and FIAS codes.
    /// </summary>
    public string result { get; set; }
    public string country_iso_code { get; set; }
    public string postal_code { get; set; }
    public string region { get; set; }
    public string region_type { get; set; }
    public string region_type_full { get; set; }
    public string region_with_type { get; set; }
    public string area { get; set; }
    public string area_type_full { get; set; }
    public string city { get; set; }
    public string city_type_full { get; set; }
    public string settlement { get; set; }
    public string settlement_type_full { get; set; }
    public string street { get; set; }
    public string street_type_full { get; set; }
    public string house { get; set; }
    public string house_type_full { get; set; }
    public string block { get; set; }
    public string block_type_full { get; set; }
    public string flat { get; set; }
    public string flat_type_full { get; set; }
}
