namespace ExpertModels;

/// <summary>
/// Атрибуты операций в логах приложения.
/// </summary>
public enum LogOperationType
{
    /// <summary>
    /// Атрибут создания записи.
    /// </summary>
    Создание,

    /// <summary>
    /// Атрибут редактирования записи.
    /// </summary>
    Изменение,

    /// <summary>
    /// Атрибут удаления записи.
    /// </summary>
    Удаление,

    /// <summary>
    /// Операция проводки документа.
    /// </summary>
    Проведение,

    /// <summary>
    /// Отменено
    /// </summary>
    Откат
}
