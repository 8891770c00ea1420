using System.ComponentModel.DataAnnotations;

namespace ExpertModels;

/// <summary>
/// Варианты значений для документа "шаблон СБКТС".
/// </summary>
public enum TemplateType
{
    /// <summary>
    /// Это шаблон СБКТС.
    /// </summary>
    [Display(Name = "Это шаблон СБКТС")]
    ЭтоШаблонСбктс = 0,

    /// <summary>
    /// Это шаблон протокола.
    /// </summary>
    [Display(Name = "Это шаблон протокола")]
    ЭтоШаблонПротокола = 1,

    /// <summary>
    /// Это текстовый шаблон обмена.
    /// </summary>
    [Display(Name = "Это текстовый шаблон обмена")]
    ЭтоТекстовыйШаблонОбмена = 2,
}
