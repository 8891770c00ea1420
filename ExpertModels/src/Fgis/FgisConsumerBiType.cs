namespace ExpertModels.Fgis;

/// <summary>
/// Типы заявителя ФГИС.
/// </summary>
public enum FgisConsumerBiType
{
    /// <summary>
    /// Физ. лицо.
    /// </summary>
    ФизЛицо = 0,

    /// <summary>
    /// Юр. лицо.
    /// </summary>
    ЮрЛицо = 1,

    /// <summary>
    /// Индивидуальный предприниматель.
    /// </summary>
    ИП = 2
}
