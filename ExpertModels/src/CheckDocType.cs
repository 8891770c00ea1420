using System.ComponentModel.DataAnnotations;

namespace ExpertModels;

/// <summary>
/// Типы проверяемых комплектов документов.
/// </summary>
public enum CheckDocType
{
    /// <summary>
    /// Чек-лист.
    /// </summary>
    [Display(Name = "Чек-лист")]
    ЧекЛист = 0,

    /// <summary>
    /// Документы заявителя.
    /// </summary>
    [Display(Name = "Документы заявителя")]
    ДокументЗаявителя = 1,
}
