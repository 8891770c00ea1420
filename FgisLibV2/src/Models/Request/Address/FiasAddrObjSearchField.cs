namespace FgisLibV2.Models.Request.Address;
/// <summary>
/// Поле для поиска аддрес объекта
/// </summary>
public enum FiasAddrObjSearchField
{
    /// <summary>
    /// Наименование
    /// </summary>
    Name = 0,

    /// <summary>
    /// ИД объекта
    /// </summary>
    Id = 1
}
