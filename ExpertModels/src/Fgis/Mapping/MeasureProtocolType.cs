namespace ExpertModels.Fgis.Mapping;

/// <summary>
/// Типы ФГИС протоколов для операций с параметрами.
/// </summary>
public enum MeasureProtocolType
{
    /// <summary>
    /// Все.
    /// </summary>
    Все = 0,

    /// <summary>
    /// Протокол испытаний.
    /// </summary>
    ПИ = 1,

    /// <summary>
    /// Протокол технической экспертизы.
    /// </summary>
    ПТЭ = 2
}
