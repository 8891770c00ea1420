/*
 * Holds one employee record: SNILS, surname, first name and patronymic as strings, plus a single
 * nested workplace model. Each value sits behind a setter that skips unchanged values and
 * otherwise calls the inherited OnPropertyChanged with the property's own PropertyChangedArgs
 * member. The surname travels under the JSON key "secondName".
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace FgisLibV2.Models
{
    /// <summary>
    /// Модель сотрудника
    /// </summary>
    public class EmployeeModel : BaseModel
    {
        /// <summary>
        /// СНИЛС сотрудника
        /// </summary>
        [Display(Name = "СНИЛС")]
        [JsonProperty("snils")]
        public string? Snils
        {
            get => _snils;
            set
            {
                // SNILS is kept as raw text, so a formatted and an unformatted spelling of the
                // same number differ under ordinal comparison and raise a notification.
                if (string.Equals(_snils, value, StringComparison.Ordinal)) return;
                _snils = value;
                OnPropertyChanged(PropertyChangedArgs.Snils);
            }
        }
        private string? _snils;

        /// <summary>
        /// Фамилия
        /// </summary>
        [Display(Name = "Фамилия")]
        [JsonProperty("secondName")]
        public string? SecondName
        {
            get => _secondName;
            set
            {
                if (string.Equals(_secondName, value, StringComparison.Ordinal)) return;
                _secondName = value;
                OnPropertyChanged(PropertyChangedArgs.SecondName);
            }
        }
        private string? _secondName;

        /// <summary>
        /// Имя
        /// </summary>
        [Display(Name = "Имя")]
        [JsonProperty("firstName")]
        public string? FirstName
        {
            get => _firstName;
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal)) return;
                _firstName = value;
                OnPropertyChanged(PropertyChangedArgs.FirstName);
            }
        }
        private string? _firstName;

        /// <summary>
        /// Отчество
        /// </summary>
        [Display(Name = "Отчество")]
        [JsonProperty("patronymic")]
        public string? Patronymic
        {
            get => _patronymic;
            set
            {
                if (string.Equals(_patronymic, value, StringComparison.Ordinal)) return;
                _patronymic = value;
                OnPropertyChanged(PropertyChangedArgs.Patronymic);
            }
        }
        private string? _patronymic;
        
        /// <summary>
        /// Место работы
        /// </summary>
        [Display(Name = "Место работы")]
        [JsonProperty("workplaces")]
        public EmployeeWorkplaceModel? Workplaces
        {
            get => _workplaces;
            set
            {
                // Static object.Equals returns early when both sides are null; otherwise the
                // nested type's Equals decides. Without an override there, a new instance with
                // identical contents still notifies. Changes made inside the held instance never
                // pass through this setter, so they raise nothing here.
                if (Equals(_workplaces, value)) return;
                _workplaces = value;
                OnPropertyChanged(PropertyChangedArgs.Workplaces);
            }
        }
        private EmployeeWorkplaceModel? _workplaces;
    }
}
