using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Parameters;

/// <summary>
/// Типы разделителей списков.
/// </summary>
public enum DelimeterType
{
    /// <summary>
    /// Не менять.
    /// </summary>
    [Display(Name = "Не менять")]
    НеМенять = 0,

    /// <summary>
    /// Переносить на следующую строку.
    /// </summary>
    [Display(Name = "Переносить на следующую строку")]
    ПереносНаСтроку = 1
}
