namespace ExpertModels;

/// <summary>
/// Результат обработки элемента при проведении длительного процесса.
/// </summary>
public enum ProcessItemResult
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

    /// <summary>
    /// Конвертация.
    /// </summary>
    Конвертация = 3,

    /// <summary>
    /// Подписание.
    /// </summary>
    Подписание = 4,

    /// <summary>
    /// Формирование.
    /// </summary>
    Формирование = 5,

    /// <summary>
    /// Обработка.
    /// </summary>
    Обработка = 6,

    /// <summary>
    /// Выгрузка.
    /// </summary>
    Выгрузка = 7,

    /// <summary>
    /// Отправка.
    /// </summary>
    Отправка = 8,

    /// <summary>
    /// Ожидание.
    /// </summary>
    Ожидание = 9,

    /// <summary>
    /// Отмена.
    /// </summary>
    Отмена = 99
}
