namespace ExpertModels.Laboratory;

/// <summary>
/// Условия эксплуатации оборудования.
/// </summary>
public enum GaugeConditionKind
{
    /// <summary>
    /// Хранение.
    /// </summary>
    Хранение = 0,

    /// <summary>
    /// Эксплуатация.
    /// </summary>
    Эксплуатация = 1
}
