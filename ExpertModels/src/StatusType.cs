namespace ExpertModels;

/// <summary>
/// Типы статусов.
/// </summary>
public enum StatusType
{
    /// <summary>
    /// Информационный, простое текстовое состояние.
    /// </summary>
    Информационный = 0,

    /// <summary>
    /// По данным ФГИС.
    /// </summary>
    ФГИС = 9
}
