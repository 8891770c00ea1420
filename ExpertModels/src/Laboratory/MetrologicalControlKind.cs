using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Laboratory;

/// <summary>
/// Вид метрологического контроля прибора.
/// </summary>
public enum MetrologicalControlKind
{
    /// <summary>
    /// Поверка.
    /// </summary>
    Поверка = 0,

    /// <summary>
    /// Аттестация.
    /// </summary>
    Аттестация = 1,

    /// <summary>
    /// Калибровка.
    /// </summary>
    Калибровка = 2,

    /// <summary>
    /// Не требуется.
    /// </summary>
    [Display(Name = "Не требуется")]
    НеТребуется = 3,
}
