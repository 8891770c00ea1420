namespace ExpertModels;

/// <summary>
/// Типы загрузки заявки из Excel.
/// </summary>
public enum ClaimExcelMappingType
{
    /// <summary>
    /// Несколько заявок из Excel.
    /// </summary>
    Таблица = 0,

    /// <summary>
    /// Данные ТС из КУТС.
    /// </summary>
    КУТС = 1,
}
