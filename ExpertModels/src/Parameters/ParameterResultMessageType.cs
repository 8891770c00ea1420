namespace ExpertModels.Parameters;

/// <summary>
/// Типы ответов работы RPC функций по параметрам.
/// </summary>
public enum ParameterResultMessageType
{
    /// <summary>
    /// Сообщение.
    /// </summary>
    Сообщение = 0,
    /// <summary>
    /// Предупреждение.
    /// </summary>
    Предупреждение = 1,
    /// <summary>
    /// Ошибка.
    /// </summary>
    Ошибка = 2
}
