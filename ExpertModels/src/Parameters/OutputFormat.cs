using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Parameters;

/// <summary>
/// Варианты вывода значения параметра в документ.
/// </summary>
public enum OutputFormat
{
    /// <summary>
    /// По умолчанию.
    /// </summary>
    [Display(Name = "По умолчанию")]
    ПоУмолчанию = 0,

    /// <summary>
    /// "dd.MM.yyyy".
    /// </summary>
    [Display(Name = "Дата dd.MM.yyyy")]
    ДатаDDMMYYYY = 1,

    /// <summary>
    /// "dd MMMM yyyy г.".
    /// </summary>
    [Display(Name = "Дата dd mon yyyy г.")]
    ДатаDDMonYYYYg = 2,

    /// <summary>
    /// "dd.MM.yy".
    /// </summary>
    [Display(Name = "Дата dd.MM.yy")]
    ДатаDDMMYY = 3,

    /// <summary>
    /// "dd MMMM yyyy".
    /// </summary>
    [Display(Name = "Дата dd mon yyyy")]
    ДатаDDMonYYYY = 4,

    /// <summary>
    /// "+0;0;0" для вывода со знаком.
    /// </summary>
    [Display(Name = "Число +N")]
    ЧислоПлюс = 5,

    /// <summary>
    /// "d MMMM yyyy г.".
    /// </summary>
    [Display(Name = "Дата d mon yyyy г.")]
    ДатаDMonYYYYg = 6
}
