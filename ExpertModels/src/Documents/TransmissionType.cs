namespace ExpertModels.Documents;

/// <summary>
/// Тип трансмиссии автомобиля.
/// </summary>
public enum TransmissionType
{
    /// <summary>
    /// Автомат.
    /// </summary>
    Автомат = 1,

    /// <summary>
    /// Механика.
    /// </summary>
    Механика = 0
}
