namespace FgisLibV2.Models.Request;
/// <summary>
/// Операция сравнения массива и элемента при запросе реестров НСИ
/// </summary>
public enum NsiOperation
{
    /// <summary>
    /// = (равно)
    /// </summary>
    Equal = 0,

    /// <summary>
    /// IN (в перечне значений)
    /// </summary>
    In = 1,

    /// <summary>
    /// BETWEEN (между)
    /// </summary>
    Between = 2,

    /// <summary>
    /// LIKE (соответствует)
    /// </summary>
    Like = 3
}
