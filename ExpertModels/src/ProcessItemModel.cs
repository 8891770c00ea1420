using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ExpertModels
{
    /// <summary>
    /// Модель строки массового действия
    /// </summary>
    public class ProcessItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged.Fody weaves raising of this event into the auto-property setters, so the
        /// setters need no manual notification code.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Заявитель
        /// </summary>
        [Display(Name = "Документы заявителя")]
        public string Name { get; set; }
        /// <summary>
        /// Вид протокола
        /// </summary>
        [Display(Name = "Вид протокола")]
        public string ProtocolTypeName { get; set; }
        /// <summary>
        /// Результат
        /// </summary>
        [Display(Name = "Результат")]
        public ProcessItemResult Result { get; set; }
        /// <summary>
        /// Сообщение
        /// </summary>
        [Display(Name = "Сообщение")]
        public string ErrorMessage { get; set; }

    }
}
