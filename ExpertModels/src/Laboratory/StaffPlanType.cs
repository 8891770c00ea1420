using System.ComponentModel.DataAnnotations;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory;

/// <summary>
/// Виды фактического расположения сотрудников в дополнение к реквизитам в лабораторию.
/// </summary>
public enum StaffPlanType
{
    /// <summary>
    /// Руководитель.
    /// </summary>
    [Tag("sign_boss")]
    Руководитель = 0,

    /// <summary>
    /// Эксперт.
    /// </summary>
    [Tag("sign_expert")]
    Эксперт = 1,

    /// <summary>
    /// Стажер.
    /// </summary>
    [Tag("sign_trainee")]
    Стажер = 2,

    /// <summary>
    /// Представитель.
    /// </summary>
    [Tag("sign_agent")]
    Представитель = 3,

    /// <summary>
    /// Метролог.
    /// </summary>
    [Tag("sign_metrologist")]
    Метролог = 4,

    /// <summary>
    /// Прочие.
    /// </summary>
    [Tag("sign_other")]
    Прочие = 99
}
