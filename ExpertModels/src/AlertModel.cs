/*
 * Holds one row of the alerts table: a header, a message text, a type, the name and integer id of
 * the object it concerns, and a date. Each setter compares the incoming value with its field. Only
 * when they differ does it store the value and raise PropertyChanged through BaseModel, so
 * reassigning an equal value is silent and bound views refresh once per real change.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace ExpertModels
{
    [Display(Name = "Уведомления")]
    [Table("alerts")]
    public class AlertModel : BaseModel
    {
        private string message;
		[Display(Name = "Текст")]
		[Required]
        public string Message
        {
            get => message;
            set
            {
                // Ordinal comparison, so values that differ only in letter case still count as a
                // change, and null equals null.
                if (string.Equals(message, value, StringComparison.Ordinal)) return;
                message = value;
                OnPropertyChanged();
            }
        }

        private string header;
        [Display(Name = "Заголовок")]
        [Required]
        public string Header
        {
            get => header;
            set
            {
                if (string.Equals(header, value, StringComparison.Ordinal)) return;
                header = value;
                OnPropertyChanged();
            }
        }

        private AlertType type;
        [Display(Name = "Тип")]
        [Required]
        [EnumDataType(typeof(AlertType))]
        public AlertType Type
        {
            get => type;
            set
            {
                if (type == value) return;
                type = value;
                OnPropertyChanged();
            }
        }

		

        /// <summary>
        /// Unlike Header and Message, Source is not Required: validation only caps it at 128
        /// characters, and null passes.
        /// </summary>
        private string source;
        [Display(Name = "Наименование объекта")]
        [StringLength(128)]
        public string Source
        {
            get => source;
            set
            {
                if (string.Equals(source, value, StringComparison.Ordinal)) return;
                source = value;
                OnPropertyChanged();
            }
        }

        private int sourceId;
        [Display(Name = "Идентификатор объекта")]
        public int SourceId
        {
            get => sourceId;
            set
            {
                if (sourceId == value) return;
                sourceId = value;
                OnPropertyChanged();
            }
        }


        private DateTime dated;
        [Display(Name = "Дата")]
        [Required]
        public DateTime Dated
        {
            get => dated;
            set
            {
                // DateTime.Equals compares ticks only, so a value with the same ticks but a
                // different Kind counts as unchanged and raises nothing.
                if (DateTime.Equals(dated, value)) return;
                dated = value;
                OnPropertyChanged();
            }
        }
    }
}
