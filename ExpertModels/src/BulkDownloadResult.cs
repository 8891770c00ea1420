namespace ExpertModels;

/// <summary>
/// Результат обработки элемента при массовом скачивании документов.
/// </summary>
public enum BulkDownloadResult
{
    /// <summary>
    /// Успешно.
    /// </summary>
    Успешно = 0,

    /// <summary>
    /// Предупреждение.
    /// </summary>
    Предупреждение = 1,

    /// <summary>
    /// Ошибка.
    /// </summary>
    Ошибка = 2,
}
