namespace FgisLibV2.Models.Request.Address;
/// <summary>
/// Уровень аддрес-объекта
/// </summary>
public enum FiasAddrObjAoLevel
{
    /// <summary>
    /// Уровень 1
    /// Субъект РФ
    /// </summary>
    Subject = 1,
    /// <summary>
    /// Уровень 2
    /// </summary>
    Area = 3,
    /// <summary>
    /// Уровень 3
    /// </summary>
    City = 4,
    /// <summary>
    /// Уровень 4
    /// </summary>
    Settlement = 6,
    /// <summary>
    /// Уровень 5
    /// </summary>
    Street = 7
}
