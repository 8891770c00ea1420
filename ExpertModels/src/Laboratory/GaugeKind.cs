using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Laboratory;

/// <summary>
/// Типы оборудования.
/// </summary>
public enum GaugeKind
{
    /// <summary>
    /// Средство измерений.
    /// </summary>
    [Display(Name = "Средство измерений")]
    СИ = 0,

    /// <summary>
    /// Испытательное оборудование.
    /// </summary>
    [Display(Name = "Испытательное оборудование")]
    ИО = 1,

    /// <summary>
    /// Вспомогательное оборудование.
    /// </summary>
    [Display(Name = "Вспомогательное оборудование")]
    ВО = 2,
}
