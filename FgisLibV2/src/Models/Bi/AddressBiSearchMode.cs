namespace FgisLibV2.Models.Bi;

/// <summary>
/// Режим поиска адреса в БД
/// </summary>
public enum AddressBiSearchMode
{
    /// <summary>
    /// 0 - Выдавать уникальный адрес, если не нашли соответствия(РЕГ. ИЗ ГИС ЖКХ)
    /// </summary>
    УникальныйАдресЕслиНеНашли=0,

    /// <summary>
    /// 1 - Выдавать ошибку, если не нашли соответствия(РЕГ.EXCEL
    /// </summary>
    ВыдаватьОшибкуЕслиНеНашли = 1




}
