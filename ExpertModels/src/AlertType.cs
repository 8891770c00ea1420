using System.ComponentModel.DataAnnotations;

namespace ExpertModels;

/// <summary>
/// Типы уведомлений пользователей.
/// </summary>
public enum AlertType
{
    /// <summary>
    /// Обычное информационное сообщение.
    /// </summary>
    Информация = 0,
    /// <summary>
    /// Событие о поверке оборудования.
    /// </summary>
    [Display(Name = "Поверка оборудования")]
    ПоверкаОборудования = 1,
    /// <summary>
    /// Событие об отзыве поверки оборудования.
    /// </summary>
    [Display(Name = "Отзыв поверки")]
    ОтзывПоверки = 2
}
