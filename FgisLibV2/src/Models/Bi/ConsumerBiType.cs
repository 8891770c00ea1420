namespace FgisLibV2.Models.Bi;
/// <summary>
/// Тип абонента для универсальной схемы
/// </summary>
public enum ConsumerBiType
{
    /// <summary>
    /// Физическое лицо
    /// </summary>
    ФизЛицо=0,
    /// <summary>
    /// Юридическое лицо
    /// </summary>
    ЮрЛицо=1,
    /// <summary>
    /// Индивидуальный предприниматель
    /// </summary>
    ИП=2

}
