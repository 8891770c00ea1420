/*
 * Holds one legal-entity registry record: identifiers, names, head-of-organisation details,
 * tax-office data and an address split into separate parts. Every property pairs a private backing
 * field with a setter that returns early when the new value equals the stored one. Otherwise the
 * setter stores the value and calls the inherited OnPropertyChanged with its own
 * PropertyChangedArgs member. Strings are compared ordinally, and the int and bool properties with
 * ==. JsonProperty attributes fix the JSON keys independently of the C# names, so renaming a
 * property leaves the wire format unchanged. No property is derived from another, so the address
 * parts are never joined or cross-checked here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace FgisLibV2.Models
{
    /// <summary>
    /// Модель ЕГРЮЛ (Единый государственный реестр юридических лиц)
    /// </summary>
    public class EgrulModel : BaseModel
    {
        /// <summary>
        /// Электронная почта организации
        /// </summary>
        [Display(Name = "Email")]
        [JsonProperty("email")]
        public string? Email
        {
            // Reads null until assigned or filled by deserialization; nothing supplies a default
            // string.
            get => _email;
            set
            {
                // Ordinal and case-sensitive. Null to null is no change, but null to "" or "a" to
                // "A" stores the value and notifies.
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value;
                // Each setter passes the member named after its own property. A new property
                // copied from this block needs its own member in PropertyChangedArgs, and passing
                // another property's member would still compile.
                OnPropertyChanged(PropertyChangedArgs.Email);
            }
        }
        private string? _email;

        /// <summary>
        /// Дата присвоения ОГРН
        /// </summary>
        [Display(Name = "Дата регистрации ОГРН")]
        [JsonProperty("ogrnDate")]
        public string? OgrnDate
        {
            get => _ogrnDate;
            set
            {
                // The date is compared as text, so reformatting the same date counts as a change.
                if (string.Equals(_ogrnDate, value, StringComparison.Ordinal)) return;
                _ogrnDate = value;
                OnPropertyChanged(PropertyChangedArgs.OgrnDate);
            }
        }
        private string? _ogrnDate;

        /// <summary>
        /// ИНН руководителя
        /// </summary>
        [Display(Name = "ИНН руководителя")]
        [JsonProperty("headInn")]
        public string? HeadInn
        {
            get => _headInn;
            set
            {
                // Stored independently of Inn. Nothing ties the head's INN to the organisation's,
                // so either can change without the other.
                if (string.Equals(_headInn, value, StringComparison.Ordinal)) return;
                _headInn = value;
                OnPropertyChanged(PropertyChangedArgs.HeadInn);
            }
        }
        private string? _headInn;

        /// <summary>
        /// ИНН организации
        /// </summary>
        [Display(Name = "ИНН организации")]
        [JsonProperty("inn")]
        public string? Inn
        {
            get => _inn;
            set
            {
                if (string.Equals(_inn, value, StringComparison.Ordinal)) return;
                _inn = value;
                OnPropertyChanged(PropertyChangedArgs.Inn);
            }
        }
        private string? _inn;

        /// <summary>
        /// Идентификатор ОКОПФ
        /// </summary>
        [Display(Name = "Код ОКОПФ")]
        [JsonProperty("legalFormIdOkpf")]
        public int LegalFormIdOkpf
        {
            get => _legalFormIdOkpf;
            set
            {
                // Compared with ==. The field defaults to 0, so a record whose JSON lacks this key
                // reads as 0, the same as an explicit 0. Setting 0 on a fresh instance raises no
                // notification.
                if (_legalFormIdOkpf == value) return;
                _legalFormIdOkpf = value;
                OnPropertyChanged(PropertyChangedArgs.LegalFormIdOkpf);
            }
        }
        private int _legalFormIdOkpf;

        /// <summary>
        /// Почтовый индекс
        /// </summary>
        [Display(Name = "Почтовый индекс")]
        [JsonProperty("postCode")]
        public string? PostCode
        {
            get => _postCode;
            set
            {
                // As a string, a code such as "012345" keeps its leading zero, which an int field
                // would drop.
                if (string.Equals(_postCode, value, StringComparison.Ordinal)) return;
                _postCode = value;
                OnPropertyChanged(PropertyChangedArgs.PostCode);
            }
        }
        private string? _postCode;

        /// <summary>
        /// Квартира (офис)
        /// </summary>
        [Display(Name = "Квартира/кабинет")]
        [JsonProperty("flat")]
        public string? Flat
        {
            get => _flat;
            set
            {
                if (string.Equals(_flat, value, StringComparison.Ordinal)) return;
                _flat = value;
                OnPropertyChanged(PropertyChangedArgs.Flat);
            }
        }
        private string? _flat;

        /// <summary>
        /// Полное наименование организации
        /// </summary>
        [Display(Name = "Полное наименование")]
        [JsonProperty("displayName")]
        public string? DisplayName
        {
            get => _displayName;
            set
            {
                // DisplayName, Name and NameShort are three separate values; setting one never
                // updates the others.
                if (string.Equals(_displayName, value, StringComparison.Ordinal)) return;
                _displayName = value;
                OnPropertyChanged(PropertyChangedArgs.DisplayName);
            }
        }
        private string? _displayName;

        /// <summary>
        /// Дата начала деятельности
        /// </summary>
        [Display(Name = "Дата начала деятельности")]
        [JsonProperty("startDate")]
        public string? StartDate
        {
            get => _startDate;
            set
            {
                // Kept as raw text like the other dates; nothing checks that it falls after
                // OgrnDate.
                if (string.Equals(_startDate, value, StringComparison.Ordinal)) return;
                _startDate = value;
                OnPropertyChanged(PropertyChangedArgs.StartDate);
            }
        }
        private string? _startDate;

        /// <summary>
        /// Наименование ОКОПФ
        /// </summary>
        [Display(Name = "Правовая форма (полное название)")]
        [JsonProperty("legalForm")]
        public string? LegalForm
        {
            get => _legalForm;
            set
            {
                // Holds the form's name separately from LegalFormIdOkpf. Changing one leaves the
                // other untouched, so the code and the text can disagree.
                if (string.Equals(_legalForm, value, StringComparison.Ordinal)) return;
                _legalForm = value;
                OnPropertyChanged(PropertyChangedArgs.LegalForm);
            }
        }
        private string? _legalForm;

        /// <summary>
        /// КПП организации
        /// </summary>
        [Display(Name = "КПП")]
        [JsonProperty("kpp")]
        public string? Kpp
        {
            get => _kpp;
            set
            {
                // Stored as text with no length or digit check.
                if (string.Equals(_kpp, value, StringComparison.Ordinal)) return;
                _kpp = value;
                OnPropertyChanged(PropertyChangedArgs.Kpp);
            }
        }
        private string? _kpp;

        /// <summary>
        /// Сокращенное наименование организации
        /// </summary>
        [Display(Name = "Сокращенное наименование")]
        [JsonProperty("nameShort")]
        public string? NameShort
        {
            get => _nameShort;
            set
            {
                if (string.Equals(_nameShort, value, StringComparison.Ordinal)) return;
                _nameShort = value;
                OnPropertyChanged(PropertyChangedArgs.NameShort);
            }
        }
        private string? _nameShort;

        /// <summary>
        /// Юридическое наименование организации
        /// </summary>
        [Display(Name = "Юридическое наименование")]
        [JsonProperty("name")]
        public string? Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged(PropertyChangedArgs.Name);
            }
        }
        private string? _name;

        /// <summary>
        /// ОГРН организации
        /// </summary>
        [Display(Name = "ОГРН")]
        [JsonProperty("ogrn")]
        public string? Ogrn
        {
            get => _ogrn;
            set
            {
                if (string.Equals(_ogrn, value, StringComparison.Ordinal)) return;
                _ogrn = value;
                OnPropertyChanged(PropertyChangedArgs.Ogrn);
            }
        }
        private string? _ogrn;

        /// <summary>
        /// Активна ли организация
        /// </summary>
        [Display(Name = "Активна ли организация")]
        [JsonProperty("is_active")]
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The bool defaults to false, so a fresh instance reads as inactive. Assigning
                // false before any true raises nothing. The JSON key is "is_active", in a
                // different style from the other keys.
                if (_isActive == value) return;
                _isActive = value;
                OnPropertyChanged(PropertyChangedArgs.IsActive);
            }
        }
        private bool _isActive;

        /// <summary>
        /// Полное название налогового органа
        /// </summary>
        [Display(Name = "Налоговый орган")]
        [JsonProperty("taxAuthorityName")]
        public string? TaxAuthorityName
        {
            get => _taxAuthorityName;
            set
            {
                // The JSON key here is "taxAuthorityName", distinct from the key the entrepreneur
                // model uses for the same kind of data.
                if (string.Equals(_taxAuthorityName, value, StringComparison.Ordinal)) return;
                _taxAuthorityName = value;
                OnPropertyChanged(PropertyChangedArgs.TaxAuthorityName);
            }
        }
        private string? _taxAuthorityName;

        /// <summary>
        /// Тип района организации
        /// </summary>
        [Display(Name = "Тип района")]
        [JsonProperty("typeDistrict")]
        public string? TypeDistrict
        {
            get => _typeDistrict;
            set
            {
                if (string.Equals(_typeDistrict, value, StringComparison.Ordinal)) return;
                _typeDistrict = value;
                OnPropertyChanged(PropertyChangedArgs.TypeDistrict);
            }
        }
        private string? _typeDistrict;

        /// <summary>
        /// Дата регистрации в налоговой
        /// </summary>
        [Display(Name = "Дата регистрации в налоговой")]
        [JsonProperty("taxAuthorityRegDate")]
        public string? TaxAuthorityRegDate
        {
            get => _taxAuthorityRegDate;
            set
            {
                // Compared as text, so two formats of one date are treated as different values.
                if (string.Equals(_taxAuthorityRegDate, value, StringComparison.Ordinal)) return;
                _taxAuthorityRegDate = value;
                OnPropertyChanged(PropertyChangedArgs.TaxAuthorityRegDate);
            }
        }
        private string? _taxAuthorityRegDate;

        /// <summary>
        /// Строение (корпус)
        /// </summary>
        [Display(Name = "Корпус/строение")]
        [JsonProperty("building")]
        public string? Building
        {
            get => _building;
            set
            {
                // Building, House and Flat are kept apart; no combined address line is produced
                // here.
                if (string.Equals(_building, value, StringComparison.Ordinal)) return;
                _building = value;
                OnPropertyChanged(PropertyChangedArgs.Building);
            }
        }
        private string? _building;

        /// <summary>
        /// Наименование справочника формы собственности
        /// </summary>
        [Display(Name = "Наименование справочника формы собственности")]
        [JsonProperty("legalFormDictName")]
        public string? LegalFormDictName
        {
            get => _legalFormDictName;
            set
            {
                // Independent of LegalForm and LegalFormIdOkpf; assigning it triggers only its own
                // notification.
                if (string.Equals(_legalFormDictName, value, StringComparison.Ordinal)) return;
                _legalFormDictName = value;
                OnPropertyChanged(PropertyChangedArgs.LegalFormDictName);
            }
        }
        private string? _legalFormDictName;

        /// <summary>
        /// Имя руководителя
        /// </summary>
        [Display(Name = "Имя руководителя")]
        [JsonProperty("headFirstName")]
        public string? HeadFirstName
        {
            get => _headFirstName;
            set
            {
                // HeadFirstName, HeadLastName and HeadMiddleName are never combined here, so a
                // full name must be assembled by the caller.
                if (string.Equals(_headFirstName, value, StringComparison.Ordinal)) return;
                _headFirstName = value;
                OnPropertyChanged(PropertyChangedArgs.HeadFirstName);
            }
        }
        private string? _headFirstName;

        /// <summary>
        /// Тип города организации
        /// </summary>
        [Display(Name = "Тип города")]
        [JsonProperty("cityType")]
        public string? CityType
        {
            get => _cityType;
            set
            {
                if (string.Equals(_cityType, value, StringComparison.Ordinal)) return;
                _cityType = value;
                OnPropertyChanged(PropertyChangedArgs.CityType);
            }
        }
        private string? _cityType;

        /// <summary>
        /// Наименование населенного пункта организации
        /// </summary>
        [Display(Name = "Наименование населенного пункта")]
        [JsonProperty("nameSettlement")]
        public string? NameSettlement
        {
            get => _nameSettlement;
            set
            {
                if (string.Equals(_nameSettlement, value, StringComparison.Ordinal)) return;
                _nameSettlement = value;
                OnPropertyChanged(PropertyChangedArgs.NameSettlement);
            }
        }
        private string? _nameSettlement;

        /// <summary>
        /// Субъект РФ организации
        /// </summary>
        [Display(Name = "Субъект РФ")]
        [JsonProperty("subject")]
        public string? Subject
        {
            get => _subject;
            set
            {
                // Subject and SubjectCode are set separately, and nothing keeps the name and the
                // code in step.
                if (string.Equals(_subject, value, StringComparison.Ordinal)) return;
                _subject = value;
                OnPropertyChanged(PropertyChangedArgs.Subject);
            }
        }
        private string? _subject;

        /// <summary>
        /// Фамилия руководителя
        /// </summary>
        [Display(Name = "Фамилия руководителя")]
        [JsonProperty("headLastName")]
        public string? HeadLastName
        {
            get => _headLastName;
            set
            {
                if (string.Equals(_headLastName, value, StringComparison.Ordinal)) return;
                _headLastName = value;
                OnPropertyChanged(PropertyChangedArgs.HeadLastName);
            }
        }
        private string? _headLastName;

        /// <summary>
        /// Код субъекта РФ организации
        /// </summary>
        [Display(Name = "Код субъекта РФ")]
        [JsonProperty("subjectCode")]
        public string? SubjectCode
        {
            get => _subjectCode;
            set
            {
                if (string.Equals(_subjectCode, value, StringComparison.Ordinal)) return;
                _subjectCode = value;
                OnPropertyChanged(PropertyChangedArgs.SubjectCode);
            }
        }
        private string? _subjectCode;

        /// <summary>
        /// Тип населенного пункта
        /// </summary>
        [Display(Name = "Тип населенного пункта")]
        [JsonProperty("typeSettlement")]
        public string? TypeSettlement
        {
            get => _typeSettlement;
            set
            {
                // Paired with NameSettlement only by meaning; each notifies on its own.
                if (string.Equals(_typeSettlement, value, StringComparison.Ordinal)) return;
                _typeSettlement = value;
                OnPropertyChanged(PropertyChangedArgs.TypeSettlement);
            }
        }
        private string? _typeSettlement;

        /// <summary>
        /// Наименование района
        /// </summary>
        [Display(Name = "Наименование района")]
        [JsonProperty("nameDistrict")]
        public string? NameDistrict
        {
            get => _nameDistrict;
            set
            {
                if (string.Equals(_nameDistrict, value, StringComparison.Ordinal)) return;
                _nameDistrict = value;
                OnPropertyChanged(PropertyChangedArgs.NameDistrict);
            }
        }
        private string? _nameDistrict;

        /// <summary>
        /// Тип субъекта
        /// </summary>
        [Display(Name = "Тип субъекта")]
        [JsonProperty("subjectType")]
        public string? SubjectType
        {
            get => _subjectType;
            set
            {
                if (string.Equals(_subjectType, value, StringComparison.Ordinal)) return;
                _subjectType = value;
                OnPropertyChanged(PropertyChangedArgs.SubjectType);
            }
        }
        private string? _subjectType;

        /// <summary>
        /// Дом
        /// </summary>
        [Display(Name = "Дом")]
        [JsonProperty("house")]
        public string? House
        {
            get => _house;
            set
            {
                if (string.Equals(_house, value, StringComparison.Ordinal)) return;
                _house = value;
                OnPropertyChanged(PropertyChangedArgs.House);
            }
        }
        private string? _house;

        /// <summary>
        /// Улица
        /// </summary>
        [Display(Name = "Улица")]
        [JsonProperty("street")]
        public string? Street
        {
            get => _street;
            set
            {
                // Street and StreetType are stored apart, so a caller building an address decides
                // how to join them.
                if (string.Equals(_street, value, StringComparison.Ordinal)) return;
                _street = value;
                OnPropertyChanged(PropertyChangedArgs.Street);
            }
        }
        private string? _street;

        /// <summary>
        /// Должность руководителя
        /// </summary>
        [Display(Name = "Должность руководителя")]
        [JsonProperty("headPosition")]
        public string? HeadPosition
        {
            get => _headPosition;
            set
            {
                if (string.Equals(_headPosition, value, StringComparison.Ordinal)) return;
                _headPosition = value;
                OnPropertyChanged(PropertyChangedArgs.HeadPosition);
            }
        }
        private string? _headPosition;

        /// <summary>
        /// Тип улицы
        /// </summary>
        [Display(Name = "Тип улицы")]
        [JsonProperty("streetType")]
        public string? StreetType
        {
            get => _streetType;
            set
            {
                if (string.Equals(_streetType, value, StringComparison.Ordinal)) return;
                _streetType = value;
                OnPropertyChanged(PropertyChangedArgs.StreetType);
            }
        }
        private string? _streetType;

        /// <summary>
        /// Город
        /// </summary>
        [Display(Name = "Город")]
        [JsonProperty("city")]
        public string? City
        {
            get => _city;
            set
            {
                // City is separate from NameSettlement and CityType; an address may fill any
                // subset of them.
                if (string.Equals(_city, value, StringComparison.Ordinal)) return;
                _city = value;
                OnPropertyChanged(PropertyChangedArgs.City);
            }
        }
        private string? _city;

        /// <summary>
        /// Отчество руководителя
        /// </summary>
        [Display(Name = "Отчество руководителя")]
        [JsonProperty("headMiddleName")]
        public string? HeadMiddleName
        {
            get => _headMiddleName;
            set
            {
                // Like the other head-name parts, this may stay null while the others are set.
                if (string.Equals(_headMiddleName, value, StringComparison.Ordinal)) return;
                _headMiddleName = value;
                OnPropertyChanged(PropertyChangedArgs.HeadMiddleName);
            }
        }
        private string? _headMiddleName;
    }
}
