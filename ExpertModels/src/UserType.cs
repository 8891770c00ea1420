namespace ExpertModels;

/// <summary>
/// Типы учетных записей пользователей системы.
/// </summary>
public enum UserType
{
    /// <summary>
    /// Менеджер.
    /// </summary>
    Менеджер = 0,

    /// <summary>
    /// Эксперт.
    /// </summary>
    Эксперт = 1,

    /// <summary>
    /// Метролог.
    /// </summary>
    Метролог = 2,

    /// <summary>
    /// Руководитель.
    /// </summary>
    Руководитель = 3,

    /// <summary>
    /// ФГИС.
    /// </summary>
    ФГИС = 4,

    /// <summary>
    /// Добавлен только чтения.
    /// </summary>
    ТолькоЧтение = 8,

    /// <summary>
    /// Администратор.
    /// </summary>
    Администратор = 9
}
