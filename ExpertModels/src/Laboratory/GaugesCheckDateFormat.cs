using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Laboratory;

/// <summary>
/// Форматы даты поверки СИ.
/// </summary>
public enum GaugesCheckDateFormat
{
    /// <summary>
    /// от ДД.ММ.ГГГГ до ДД.ММ.ГГГГ.
    /// </summary>
    [Display(Name = "от ДД.ММ.ГГГГ до ДД.ММ.ГГГГ")]
    ОтДДММГГГГДоДДММГГГГ = 0,

    /// <summary>
    /// до ДД.ММ.ГГГГ.
    /// </summary>
    [Display(Name = "до ДД.ММ.ГГГГ")]
    ДоДДММГГГГ = 1,
}
