using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Laboratory;

/// <summary>
/// Зоны поверки, для СИ, ИО, ВО.
/// </summary>
public enum CheckZone
{
    /// <summary>
    /// Запрещено применять.
    /// </summary>
    [Display(Name = "Запрещено применять")]
    Запрещено = 0,

    /// <summary>
    /// Срочно.
    /// </summary>
    Срочно = 1,

    /// <summary>
    /// Внимание.
    /// </summary>
    Внимание = 2,

    /// <summary>
    /// Планирование.
    /// </summary>
    Планирование = 3,

    /// <summary>
    /// В сроке.
    /// </summary>
    [Display(Name = "В сроке")]
    ВСроке = 4,

    /// <summary>
    /// Поверки нет.
    /// </summary>
    [Display(Name = "Поверки нет")]
    ПоверкиНет = 5
}
