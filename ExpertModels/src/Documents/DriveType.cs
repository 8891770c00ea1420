namespace ExpertModels.Documents;

/// <summary>
/// Тип привода автомобиля.
/// </summary>
public enum DriveType
{
    /// <summary>
    /// Передний.
    /// </summary>
    Передний = 0,

    /// <summary>
    /// Задний.
    /// </summary>
    Задний = 1,

    /// <summary>
    /// Полный.
    /// </summary>
    Полный = 2
}
