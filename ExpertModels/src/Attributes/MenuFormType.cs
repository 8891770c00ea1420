namespace ExpertModels.Attributes;

/// <summary>
/// Варианты отображения форм в меню.
/// </summary>
public enum MenuFormType
{
    /// <summary>
    /// Список элементов.
    /// </summary>
    List = 0,

    /// <summary>
    /// Отдельный документ.
    /// </summary>
    Record = 1,

    /// <summary>
    /// Настраиваемый документ.
    /// </summary>
    Custom = 2
}
