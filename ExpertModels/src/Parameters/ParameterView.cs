using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Parameters;

/// <summary>
/// Типы представления вычисляемых и справочных параметров на форму просмотра.
/// </summary>
public enum ParameterView
{
    /// <summary>
    /// Изменяемые характеристики.
    /// </summary>
    [Display(Name = "Изменяемые характеристики")]
    ИзменяемыеХарактеристики = 0,

    /// <summary>
    /// Условно постоянные характеристики.
    /// </summary>
    [Display(Name = "Условно постоянные характеристики")]
    УсловноПостоянныеХарактеристики = 1
}
