using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Parameters;

/// <summary>
/// Типы значений параметров.
/// </summary>
public enum ParameterType
{
    /// <summary>
    /// Строка.
    /// </summary>
    Строка = 0,

    /// <summary>
    /// Число.
    /// </summary>
    Число = 1,

    /// <summary>
    /// Выбор.
    /// </summary>
    Выбор = 2,

    /// <summary>
    /// 2 числа.
    /// </summary>
    [Display(Name = "2 числа")]
    Число2 = 3,

    /// <summary>
    /// 4 числа.
    /// </summary>
    [Display(Name = "4 числа")]
    Число4 = 4,

    /// <summary>
    /// Дата.
    /// </summary>
    Дата = 5,
}
