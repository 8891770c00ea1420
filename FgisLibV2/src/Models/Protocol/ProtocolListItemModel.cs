/*
 * Describes one row of a protocol list as read from JSON: each property maps to a key through
 * JsonProperty and carries a Russian display label through Display. Most dates and flags are
 * nullable, so a missing or null key leaves them null. It extends BaseModel, whose members come
 * along with these.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace FgisLibV2.Models.Protocol;

public class ProtocolListItemModel : BaseModel
{
    /// <summary>
    /// Edit is a nullable bool, so null means the key was absent or null, which is kept apart from
    /// false.
    /// </summary>
    [JsonProperty("edit")]
    [Display(Name = "Разрешено редактирование")]
    public bool? Edit { get; set; }

    [JsonProperty("delay")]
    [Display(Name = "Задержка")]
    public int? Delay { get; set; }

    /// <summary>
    /// The key used when serializing is the attribute value with its own casing, such as ALName or
    /// regNumberAL, not the C# property name.
    /// </summary>
    [JsonProperty("ALName")]
    [Display(Name = "Испытательная лаборатория")]
    public string AlName { get; set; }

    [JsonProperty("sentDate")]
    [Display(Name = "Дата отправки")]
    public DateTime? SentDate { get; set; }

    [JsonProperty("createDate")]
    [Display(Name = "Дата создания")]
    public DateTime? CreateDate { get; set; }

    [JsonProperty("objectType")]
    [Display(Name = "Тип объекта")]
    public string ObjectType { get; set; }

    [JsonProperty("regNumberAL")]
    [Display(Name = "Регистрационный номер ИЛ")]
    public string RegNumberAl { get; set; }

    [JsonProperty("customerName")]
    [Display(Name = "Имя заказчика")]
    public string CustomerName { get; set; }

    [JsonProperty("customerType")]
    [Display(Name = "Тип заказчика")]
    public string CustomerType { get; set; }

    [JsonProperty("decisionDate")]
    [Display(Name = "Дата решения")]
    public DateTime? DecisionDate { get; set; }

    [JsonProperty("protocolDate")]
    [Display(Name = "Дата протокола")]
    public DateTime? ProtocolDate { get; set; }

    [JsonProperty("statementDate")]
    [Display(Name = "Дата заявления")]
    public DateTime? StatementDate { get; set; }

    /// <summary>
    /// Unlike the other flags, AccredScope353 is a plain bool: a missing key leaves it false, and
    /// with Newtonsoft's default settings a null value fails deserialization.
    /// </summary>
    [JsonProperty("accredScope353")]
    [Display(Name = "В области аккредитации 353-ФЗ")]
    public bool AccredScope353 { get; set; }

    [JsonProperty("fullObjectName")]
    [Display(Name = "Полное наименование объекта")]
    public string FullObjectName { get; set; }

    /// <summary>
    /// HardwareNumber holds a list of identifiers and stays null when the key is absent.
    /// </summary>
    [JsonProperty("hardwareNumber")]
    [Display(Name = "Идентификаторы оборудования")]
    public List<string> HardwareNumber { get; set; }

    [JsonProperty("protocolNumber")]
    [Display(Name = "Номер протокола")]
    public string ProtocolNumber { get; set; }

    [JsonProperty("protocolStatus")]
    [Display(Name = "Статус протокола")]
    public string ProtocolStatus { get; set; }

    [JsonProperty("researchResult")]
    [Display(Name = "Результат исследования")]
    public string ResearchResult { get; set; }

    [JsonProperty("changeStatusNumber")]
    [Display(Name = "Номер изменения статуса")]
    public string ChangeStatusNumber { get; set; }
    
    [JsonProperty("protocolDataStatus")]
    [Display(Name = "Статус данных протокола")]
    public string ProtocolDataStatus { get; set; }
}
