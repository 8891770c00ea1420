/*
 * Holds one laboratory record that Newtonsoft.Json reads from or writes to JSON. Each JsonProperty
 * attribute ties a property to its camel-case key, and each Display attribute gives it a Russian
 * label. Every property follows one pattern: a private backing field, a getter that returns it,
 * and a setter that stores the value and calls OnPropertyChanged from BaseModel only when the new
 * value differs from the stored one. Ints, strings and nullable values each use their own equality
 * test, noted at the first property of each kind.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    /// <summary>
    /// All state lives in the private fields below. The class adds no validation, so every text
    /// property accepts any string, including null or empty.
    /// </summary>
    public class LaboratoryModel : BaseModel
    {
        /// <summary>
        /// _idType and _idStatus are plain ints. A record whose JSON lacks idType or idStatus keeps
        /// 0, which cannot be told apart from an explicit 0.
        /// </summary>
        private int _idType;
        private string _nameType;
        private int _idStatus;
        private string _nameStatus;
        private string _nameTypeActivity;
        private string _idsTypeActivity;
        private string _regNumber;
        /// <summary>
        /// _regDate is a string, so this class parses no date; any format check or conversion is
        /// left to the caller.
        /// </summary>
        private string _regDate;
        private string _fullName;
        private string _address;
        private string _federalDistrict;
        private string _faCountry;
        private string _faName;
        private string _faNameEng;
        private string _solutionNumber;
        private string _uniqueRegisterNumber;
        /// <summary>
        /// _faIdStatus, _hasEngVersion, _isGovernmentCompany and _isForeignOrganization are
        /// nullable. An absent or null JSON value stays null here, distinct from 0 or false.
        /// </summary>
        private Nullable<int> _faIdStatus;
        private Nullable<bool> _hasEngVersion;
        private string _fullNameEng;
        private string _shortNameEng;
        private string _headFullNameEng;
        private string _addressEng;
        private string _applicantFullNameEng;
        private string _applicantInn;
        private string _applicantFullName;
        private string _oaDescription;
        private string _oaDescriptionEng;
        private string _combinedSignId;
        private string _okvedNsiName;
        private Nullable<bool> _isGovernmentCompany;
        private Nullable<bool> _isForeignOrganization;
        private string _insertNationalPartName;

        /// <summary>
        /// The Display name is metadata only and plays no part in JSON, where the JsonProperty key
        /// alone decides the mapping.
        /// </summary>
        [Display(Name = "Тип организации (ID)")]
        [JsonProperty("idType")]
        public int IdType
        {
            // Getters return the field directly with no fallback, so a property never set reads as
            // its type default: 0 for int, null for string and for bool? or int?.
            get { return this._idType; }
            set
            {
                // Setting the same int is a no-op: the field is not rewritten and
                // OnPropertyChanged is not called, so assigning 5 twice notifies once.
                if (this._idType != value)
                {
                    this._idType = value;
                    // nameof(IdType) keeps the notified name in step if the property is renamed.
                    // The field is assigned first, so anything OnPropertyChanged triggers that
                    // reads IdType already sees the new value.
                    this.OnPropertyChanged(nameof(IdType));
                }
            }
        }

        [Display(Name = "Тип организации")]
        [JsonProperty("nameType")]
        public string NameType
        {
            get { return this._nameType; }
            set
            {
                // Ordinal comparison matches exact character codes, so "Lab" to "LAB" notifies and
                // "Lab" to "Lab" does not. String.Equals returns true for two nulls, so null over
                // null is silent, while null over an empty string counts as a change.
                if (!String.Equals(this._nameType, value, StringComparison.Ordinal))
                {
                    this._nameType = value;
                    this.OnPropertyChanged(nameof(NameType));
                }
            }
        }

        [Display(Name = "Статус (ID)")]
        [JsonProperty("idStatus")]
        public int IdStatus
        {
            get { return this._idStatus; }
            set
            {
                // As with IdType, a missing key and a deliberate 0 look the same. Setting 0 on a
                // fresh object raises no notification, because the field already holds 0.
                if (this._idStatus != value)
                {
                    this._idStatus = value;
                    this.OnPropertyChanged(nameof(IdStatus));
                }
            }
        }

        [Display(Name = "Статус")]
        [JsonProperty("nameStatus")]
        public string NameStatus
        {
            get { return this._nameStatus; }
            set
            {
                if (!String.Equals(this._nameStatus, value, StringComparison.Ordinal))
                {
                    this._nameStatus = value;
                    this.OnPropertyChanged(nameof(NameStatus));
                }
            }
        }

        [Display(Name = "Тип деятельности")]
        [JsonProperty("nameTypeActivity")]
        public string NameTypeActivity
        {
            get { return this._nameTypeActivity; }
            set
            {
                if (!String.Equals(this._nameTypeActivity, value, StringComparison.Ordinal))
                {
                    this._nameTypeActivity = value;
                    this.OnPropertyChanged(nameof(NameTypeActivity));
                }
            }
        }

        /// <summary>
        /// Held as one string; the class neither splits nor validates its content.
        /// </summary>
        [Display(Name = "Коды типа деятельности")]
        [JsonProperty("idsTypeActivity")]
        public string IdsTypeActivity
        {
            get { return this._idsTypeActivity; }
            set
            {
                if (!String.Equals(this._idsTypeActivity, value, StringComparison.Ordinal))
                {
                    this._idsTypeActivity = value;
                    this.OnPropertyChanged(nameof(IdsTypeActivity));
                }
            }
        }

        [Display(Name = "Регистрационный номер")]
        [JsonProperty("regNumber")]
        public string RegNumber
        {
            get { return this._regNumber; }
            set
            {
                if (!String.Equals(this._regNumber, value, StringComparison.Ordinal))
                {
                    this._regNumber = value;
                    this.OnPropertyChanged(nameof(RegNumber));
                }
            }
        }

        [Display(Name = "Дата регистрации")]
        [JsonProperty("regDate")]
        public string RegDate
        {
            get { return this._regDate; }
            set
            {
                // The comparison is on text, so two strings naming the same day in different
                // formats count as different and both notify.
                if (!String.Equals(this._regDate, value, StringComparison.Ordinal))
                {
                    this._regDate = value;
                    this.OnPropertyChanged(nameof(RegDate));
                }
            }
        }

        [Display(Name = "Полное наименование")]
        [JsonProperty("fullName")]
        public string FullName
        {
            get { return this._fullName; }
            set
            {
                if (!String.Equals(this._fullName, value, StringComparison.Ordinal))
                {
                    this._fullName = value;
                    this.OnPropertyChanged(nameof(FullName));
                }
            }
        }

        [Display(Name = "Адрес")]
        [JsonProperty("address")]
        public string Address
        {
            get { return this._address; }
            set
            {
                // Whitespace counts. An address set again with a trailing space is a different
                // ordinal string and notifies.
                if (!String.Equals(this._address, value, StringComparison.Ordinal))
                {
                    this._address = value;
                    this.OnPropertyChanged(nameof(Address));
                }
            }
        }

        [Display(Name = "Федеральный округ")]
        [JsonProperty("federalDistrict")]
        public string FederalDistrict
        {
            get { return this._federalDistrict; }
            set
            {
                if (!String.Equals(this._federalDistrict, value, StringComparison.Ordinal))
                {
                    this._federalDistrict = value;
                    this.OnPropertyChanged(nameof(FederalDistrict));
                }
            }
        }

        [Display(Name = "Страна ФА")]
        [JsonProperty("faCountry")]
        public string FaCountry
        {
            get { return this._faCountry; }
            set
            {
                // The FA group, FaCountry through FaIdStatus, consists of independent fields;
                // setting FaName neither clears nor fills FaNameEng.
                if (!String.Equals(this._faCountry, value, StringComparison.Ordinal))
                {
                    this._faCountry = value;
                    this.OnPropertyChanged(nameof(FaCountry));
                }
            }
        }

        [Display(Name = "Наименование ФА")]
        [JsonProperty("faName")]
        public string FaName
        {
            get { return this._faName; }
            set
            {
                if (!String.Equals(this._faName, value, StringComparison.Ordinal))
                {
                    this._faName = value;
                    this.OnPropertyChanged(nameof(FaName));
                }
            }
        }

        [Display(Name = "Наименование ФА (англ.)")]
        [JsonProperty("faNameEng")]
        public string FaNameEng
        {
            get { return this._faNameEng; }
            set
            {
                if (!String.Equals(this._faNameEng, value, StringComparison.Ordinal))
                {
                    this._faNameEng = value;
                    this.OnPropertyChanged(nameof(FaNameEng));
                }
            }
        }

        [Display(Name = "Номер решения")]
        [JsonProperty("solutionNumber")]
        public string SolutionNumber
        {
            get { return this._solutionNumber; }
            set
            {
                if (!String.Equals(this._solutionNumber, value, StringComparison.Ordinal))
                {
                    this._solutionNumber = value;
                    this.OnPropertyChanged(nameof(SolutionNumber));
                }
            }
        }

        /// <summary>
        /// UniqueRegisterNumber is stored apart from RegNumber; setting one never touches or
        /// notifies the other.
        /// </summary>
        [Display(Name = "Уникальный рег. номер")]
        [JsonProperty("uniqueRegisterNumber")]
        public string UniqueRegisterNumber
        {
            get { return this._uniqueRegisterNumber; }
            set
            {
                if (!String.Equals(this._uniqueRegisterNumber, value, StringComparison.Ordinal))
                {
                    this._uniqueRegisterNumber = value;
                    this.OnPropertyChanged(nameof(UniqueRegisterNumber));
                }
            }
        }

        [Display(Name = "Статус ФА (ID)")]
        [JsonProperty("faIdStatus")]
        public int? FaIdStatus
        {
            get { return this._faIdStatus; }
            set
            {
                // Nullable.Equals treats two nulls as equal and null against any value as unequal.
                // Changing FaIdStatus from null to 0 therefore notifies, even though 0 is the int
                // default.
                if (!Nullable.Equals(this._faIdStatus, value))
                {
                    this._faIdStatus = value;
                    this.OnPropertyChanged(nameof(FaIdStatus));
                }
            }
        }

        [Display(Name = "Есть английская версия")]
        [JsonProperty("hasEngVersion")]
        public bool? HasEngVersion
        {
            get { return this._hasEngVersion; }
            set
            {
                // HasEngVersion has three states, null, true and false, each distinct, so going
                // from null to false notifies just as true to false does.
                if (!Nullable.Equals(this._hasEngVersion, value))
                {
                    this._hasEngVersion = value;
                    this.OnPropertyChanged(nameof(HasEngVersion));
                }
            }
        }

        /// <summary>
        /// The English-language fields from here through ApplicantFullNameEng are independent of
        /// their Russian counterparts, and HasEngVersion is neither checked nor updated when they
        /// are set.
        /// </summary>
        [Display(Name = "Полное наименование (англ.)")]
        [JsonProperty("fullNameEng")]
        public string FullNameEng
        {
            get { return this._fullNameEng; }
            set
            {
                if (!String.Equals(this._fullNameEng, value, StringComparison.Ordinal))
                {
                    this._fullNameEng = value;
                    this.OnPropertyChanged(nameof(FullNameEng));
                }
            }
        }

        [Display(Name = "Сокращенное наименование (англ.)")]
        [JsonProperty("shortNameEng")]
        public string ShortNameEng
        {
            get { return this._shortNameEng; }
            set
            {
                if (!String.Equals(this._shortNameEng, value, StringComparison.Ordinal))
                {
                    this._shortNameEng = value;
                    this.OnPropertyChanged(nameof(ShortNameEng));
                }
            }
        }

        [Display(Name = "Руководитель (англ.)")]
        [JsonProperty("headFullNameEng")]
        public string HeadFullNameEng
        {
            get { return this._headFullNameEng; }
            set
            {
                if (!String.Equals(this._headFullNameEng, value, StringComparison.Ordinal))
                {
                    this._headFullNameEng = value;
                    this.OnPropertyChanged(nameof(HeadFullNameEng));
                }
            }
        }

        [Display(Name = "Адрес (англ.)")]
        [JsonProperty("addressEng")]
        public string AddressEng
        {
            get { return this._addressEng; }
            set
            {
                if (!String.Equals(this._addressEng, value, StringComparison.Ordinal))
                {
                    this._addressEng = value;
                    this.OnPropertyChanged(nameof(AddressEng));
                }
            }
        }

        [Display(Name = "Заявитель (англ.)")]
        [JsonProperty("applicantFullNameEng")]
        public string ApplicantFullNameEng
        {
            get { return this._applicantFullNameEng; }
            set
            {
                if (!String.Equals(this._applicantFullNameEng, value, StringComparison.Ordinal))
                {
                    this._applicantFullNameEng = value;
                    this.OnPropertyChanged(nameof(ApplicantFullNameEng));
                }
            }
        }

        [Display(Name = "ИНН заявителя")]
        [JsonProperty("applicantInn")]
        public string ApplicantInn
        {
            get { return this._applicantInn; }
            set
            {
                // Kept as a string, so leading zeros and the exact characters from JSON survive.
                // No length or digit check is made before storing.
                if (!String.Equals(this._applicantInn, value, StringComparison.Ordinal))
                {
                    this._applicantInn = value;
                    this.OnPropertyChanged(nameof(ApplicantInn));
                }
            }
        }

        [Display(Name = "Заявитель")]
        [JsonProperty("applicantFullName")]
        public string ApplicantFullName
        {
            get { return this._applicantFullName; }
            set
            {
                if (!String.Equals(this._applicantFullName, value, StringComparison.Ordinal))
                {
                    this._applicantFullName = value;
                    this.OnPropertyChanged(nameof(ApplicantFullName));
                }
            }
        }

        [Display(Name = "Описание ОА")]
        [JsonProperty("oaDescription")]
        public string OaDescription
        {
            get { return this._oaDescription; }
            set
            {
                // Descriptions can be long text. The ordinal check compares them character by
                // character, and a single changed character is enough to notify.
                if (!String.Equals(this._oaDescription, value, StringComparison.Ordinal))
                {
                    this._oaDescription = value;
                    this.OnPropertyChanged(nameof(OaDescription));
                }
            }
        }

        [Display(Name = "Описание ОА (англ.)")]
        [JsonProperty("oaDescriptionEng")]
        public string OaDescriptionEng
        {
            get { return this._oaDescriptionEng; }
            set
            {
                if (!String.Equals(this._oaDescriptionEng, value, StringComparison.Ordinal))
                {
                    this._oaDescriptionEng = value;
                    this.OnPropertyChanged(nameof(OaDescriptionEng));
                }
            }
        }

        /// <summary>
        /// Although its name ends in Id, this is a string, so it is compared ordinally, not
        /// numerically: "07" and "7" differ.
        /// </summary>
        [Display(Name = "ID комбинированного знака")]
        [JsonProperty("combinedSignId")]
        public string CombinedSignId
        {
            get { return this._combinedSignId; }
            set
            {
                if (!String.Equals(this._combinedSignId, value, StringComparison.Ordinal))
                {
                    this._combinedSignId = value;
                    this.OnPropertyChanged(nameof(CombinedSignId));
                }
            }
        }

        [Display(Name = "ОКВЭД")]
        [JsonProperty("okvedNsiName")]
        public string OkvedNsiName
        {
            get { return this._okvedNsiName; }
            set
            {
                if (!String.Equals(this._okvedNsiName, value, StringComparison.Ordinal))
                {
                    this._okvedNsiName = value;
                    this.OnPropertyChanged(nameof(OkvedNsiName));
                }
            }
        }

        [Display(Name = "Государственная организация")]
        [JsonProperty("isGovernmentCompany")]
        public bool? IsGovernmentCompany
        {
            get { return this._isGovernmentCompany; }
            set
            {
                // As with the other bool? fields, false and null are different states, so clearing
                // a known false to null notifies.
                if (!Nullable.Equals(this._isGovernmentCompany, value))
                {
                    this._isGovernmentCompany = value;
                    this.OnPropertyChanged(nameof(IsGovernmentCompany));
                }
            }
        }

        [Display(Name = "Иностранная организация")]
        [JsonProperty("isForeignOrganization")]
        public bool? IsForeignOrganization
        {
            get { return this._isForeignOrganization; }
            set
            {
                // Nothing links this flag to FaCountry or the other FA fields; each is set on its
                // own.
                if (!Nullable.Equals(this._isForeignOrganization, value))
                {
                    this._isForeignOrganization = value;
                    this.OnPropertyChanged(nameof(IsForeignOrganization));
                }
            }
        }

        [Display(Name = "Национальная часть")]
        [JsonProperty("insertNationalPartName")]
        public string InsertNationalPartName
        {
            get { return this._insertNationalPartName; }
            set
            {
                // Newtonsoft.Json fills the object through these setters. Since every string field
                // starts null, deserializing a non-null value here also calls OnPropertyChanged.
                if (!String.Equals(this._insertNationalPartName, value, StringComparison.Ordinal))
                {
                    this._insertNationalPartName = value;
                    this.OnPropertyChanged(nameof(InsertNationalPartName));
                }
            }
        }
    }
}
