/*
 * Holds one individual-entrepreneur registry record as nullable string properties. Newtonsoft
 * JsonProperty attributes map each property to a JSON key, and Display attributes supply
 * user-facing labels. Each setter compares the incoming value with its backing field ordinally.
 * Only when they differ does it store the value and call the inherited OnPropertyChanged with that
 * property's PropertyChangedArgs member. Dates are kept as raw strings with no parsing or format
 * check. Json.NET fills public properties through their setters, so deserializing into an existing
 * instance raises a notification for every field whose value actually changes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace FgisLibV2.Models
{
    /// <summary>
    /// Модель ЕГРИП (Единый государственный реестр индивидуальных предпринимателей)
    /// </summary>
    public class EgripModel : BaseModel
    {
        /// <summary>
        /// Отображаемое название
        /// </summary>
        [Display(Name = "Отображаемое название")]
        [JsonProperty("displayName")]
        public string? DisplayName
        {
            // The getter returns the field as stored, so a property that was never set or
            // deserialized reads as null, not an empty string.
            get => _displayName;
            set
            {
                // The comparison is ordinal and case-sensitive. Null to null returns early with no
                // notification, while "abc" to "ABC" or null to "" counts as a change.
                if (string.Equals(_displayName, value, StringComparison.Ordinal)) return;
                _displayName = value;
                // The field is written before notifying, so a handler that reads DisplayName back
                // from the model already sees the new value.
                OnPropertyChanged(PropertyChangedArgs.DisplayName);
            }
        }
        private string? _displayName;

        /// <summary>
        /// Email
        /// </summary>
        [JsonProperty("email")]
        public string? Email
        {
            // Unlike its neighbours, this property has no Display attribute; only the JSON key is
            // declared for it.
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value;
                OnPropertyChanged(PropertyChangedArgs.Email);
            }
        }
        private string? _email;

        /// <summary>
        /// ОГРНИП
        /// </summary>
        [Display(Name = "ОГРНИП")]
        [JsonProperty("ogrnip")]
        public string? Ogrnip
        {
            get => _ogrnip;
            set
            {
                // No format or length check is made here, so any string, including whitespace or
                // an empty string, is stored and reported as a change.
                if (string.Equals(_ogrnip, value, StringComparison.Ordinal)) return;
                _ogrnip = value;
                OnPropertyChanged(PropertyChangedArgs.Ogrnip);
            }
        }
        private string? _ogrnip;

        /// <summary>
        /// Имя индивидуального предпринимателя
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
        /// ИНН индивидуального предпринимателя
        /// </summary>
        [Display(Name = "ИНН")]
        [JsonProperty("flInn")]
        public string? FlInn
        {
            get => _flInn;
            set
            {
                // Kept as text, so leading zeros survive exactly as received, which a numeric type
                // would lose.
                if (string.Equals(_flInn, value, StringComparison.Ordinal)) return;
                _flInn = value;
                OnPropertyChanged(PropertyChangedArgs.FlInn);
            }
        }
        private string? _flInn;

        /// <summary>
        /// Дата присвоения ОГРНИП
        /// </summary>
        [Display(Name = "Дата регистрации ИП")]
        [JsonProperty("ogrnipDate")]
        public string? OgrnipDate
        {
            get => _ogrnipDate;
            set
            {
                // Dates are compared as text. Two spellings of one date, such as "01.02.2020" and
                // "2020-02-01", count as different values and raise a notification.
                if (string.Equals(_ogrnipDate, value, StringComparison.Ordinal)) return;
                _ogrnipDate = value;
                OnPropertyChanged(PropertyChangedArgs.OgrnipDate);
            }
        }
        private string? _ogrnipDate;

        /// <summary>
        /// Наименование налогового органа
        /// </summary>
        [Display(Name = "Налоговый орган")]
        [JsonProperty("taxAgencyName")]
        public string? TaxAgencyName
        {
            get => _taxAgencyName;
            set
            {
                // The JSON key here is "taxAgencyName", which differs from the key the
                // legal-entity model uses for its tax office name.
                if (string.Equals(_taxAgencyName, value, StringComparison.Ordinal)) return;
                _taxAgencyName = value;
                OnPropertyChanged(PropertyChangedArgs.TaxAgencyName);
            }
        }
        private string? _taxAgencyName;

        /// <summary>
        /// Вид причины прекращения деятельности
        /// </summary>
        [Display(Name = "Причина прекращения деятельности")]
        [JsonProperty("terminationTypeName")]
        public string? TerminationTypeName
        {
            get => _terminationTypeName;
            set
            {
                // Assigning null over a stored reason is a change and notifies, so clearing the
                // value is observable to listeners.
                if (string.Equals(_terminationTypeName, value, StringComparison.Ordinal)) return;
                _terminationTypeName = value;
                OnPropertyChanged(PropertyChangedArgs.TerminationTypeName);
            }
        }
        private string? _terminationTypeName;

        /// <summary>
        /// Фамилия индивидуального предпринимателя
        /// </summary>
        [Display(Name = "Фамилия")]
        [JsonProperty("surname")]
        public string? Surname
        {
            get => _surname;
            set
            {
                // Surname, FirstName and Patronymic are stored separately; no full name is
                // assembled from them in this class.
                if (string.Equals(_surname, value, StringComparison.Ordinal)) return;
                _surname = value;
                OnPropertyChanged(PropertyChangedArgs.Surname);
            }
        }
        private string? _surname;

        /// <summary>
        /// Отчество индивидуального предпринимателя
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
        /// Дата постановки на учет
        /// </summary>
        [Display(Name = "Дата постановки на учет")]
        [JsonProperty("registrationDate")]
        public string? RegistrationDate
        {
            get => _registrationDate;
            set
            {
                if (string.Equals(_registrationDate, value, StringComparison.Ordinal)) return;
                _registrationDate = value;
                // Like OgrnipDate, this stays a string, so callers that need date arithmetic or
                // ordering must parse it themselves.
                OnPropertyChanged(PropertyChangedArgs.RegistrationDate);
            }
        }
        private string? _registrationDate;
    }
}
