using System.ComponentModel.DataAnnotations;

namespace ExpertModels.Fgis;

/// <summary>
/// Типы ФГИС протоколов.
/// </summary>
public enum FgisProtocolType
{
    /// <summary>
    /// Протокол испытаний.
    /// </summary>
    [Display(Name = "Протокол испытаний")]
    ПротоколИспытаний = 0,

    /// <summary>
    /// Протокол Технической экспертизы.
    /// </summary>
    [Display(Name = "Протокол технической экспертизы")]
    ПротоколТехническойЭкспертизы = 1
}
