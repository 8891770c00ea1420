/*
 * Describes one imported spreadsheet row, mapped to the claims_excel table through data-annotation
 * attributes. Most properties come in pairs: raw text read from the file, tagged with a
 * MappingName string plus length and Required rules, and a typed "Found" counterpart marked
 * DatabaseGenerated Computed, which Entity Framework leaves out of inserts and updates and reads
 * back from the store instead. FileId and RowIndex tie the row to its source file and its position
 * there, and three object-typed Lookup properties carry hidden, read-only-marked data. Every
 * setter works the same way: it compares the new value with the stored field, returns on equality,
 * and otherwise stores it and calls the base class's On with the property's name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Documents;

namespace ExpertModels
{
    /// <summary>
    /// Заявки из Excel
    /// </summary>
    [Display(Name = "Заявки из Excel")]
    [Table("claims_excel")]
    public class ClaimExcelModel : BaseModel
    {
        #region Колонки таблицы
        #region Заявка

        #region Номер заявки в файле (auto)

        /// <summary>
        /// Backing field for the row's sequence-number text from the file; its StringLength(10)
        /// means a value of 11 or more characters fails validation.
        /// </summary>
        private string npp;

        /// <summary>
        /// № п/п
        /// </summary>
        [Display(Name = "№ п/п")]
        [MappingName("№ п/п")]
        [StringLength(10)]
        public string Npp
        {
            get => npp;
            set
            {
                // The static string.Equals treats two nulls as equal and null versus "" as
                // different, and Ordinal makes the check case-sensitive: "12a" replaced by "12A"
                // counts as a change and reaches On, while "12" replaced by "12" returns here.
                if (string.Equals(npp, value, StringComparison.Ordinal)) return;
                npp = value;

                On(nameof(Npp));
            }
        }

        #endregion

        #region Документ перезаполнения (computed)

        /// <summary>
        /// Nullable id with a Source attribute naming DocClaimModel's Id and Name. Because it is
        /// Computed, a value set here is not written by Entity Framework on save.
        /// </summary>
        private int? docClaimId;

        /// <summary>
        /// Документ перезаполнения
        /// </summary>
        [Display(Name = "Документ перезаполнения")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [Source(typeof(DocClaimModel), nameof(DocClaimModel.Id), nameof(DocClaimModel.Name))]
        public int? DocClaimId
        {
            get => docClaimId;
            set
            {
                // Lifted int? equality: null == null returns early, while null versus 0 differs
                // and goes on to store the value and call On.
                if (docClaimId == value) return;
                docClaimId = value;

                On(nameof(DocClaimId));
            }
        }

        #endregion

        #endregion

        #region Заявитель

        #region Заявитель из файла (auto)

        /// <summary>
        /// Raw applicant text. It is one of eight Required file fields (with Brand, Model, Vin,
        /// ReleaseYear, VehicleDescription, Weight and MaxWeight), so null, empty or
        /// whitespace-only text fails validation. Its MappingName covers applicant, passport and
        /// issuer, which is wider than its Display name.
        /// </summary>
        private string client;

        /// <summary>
        /// Заявитель
        /// </summary>
        [MappingName("Заявитель, паспорт, кем выдан")]
        [Display(Name = "Заявитель из файла")]
        [StringLength(2000)]
        [Required]
        public string Client
        {
            get => client;
            set
            {
                if (string.Equals(client, value, StringComparison.Ordinal)) return;
                client = value;

                On(nameof(Client));
            }
        }

        #endregion

        #region Заявитель (computed)

        /// <summary>
        /// Computed match for Client, limited to 2000 characters like its source. No computed
        /// property in this class is Required, so a row can be valid while every Found value is
        /// still null.
        /// </summary>
        private string clientFound;

        /// <summary>
        /// Заявитель
        /// </summary>
        [Display(Name = "Заявитель")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(2000)]
        public string ClientFound
        {
            get => clientFound;
            set
            {
                if (string.Equals(clientFound, value, StringComparison.Ordinal)) return;
                clientFound = value;

                On(nameof(ClientFound));
            }
        }

        #endregion

        #region Документ заявителя (computed)

        /// <summary>
        /// Computed applicant document text. Unlike ClientFound it has no StringLength, so
        /// validation puts no limit on its length.
        /// </summary>
        private string clientDocumentFound;

        /// <summary>
        /// Документ заявителя
        /// </summary>
        [Display(Name = "Документ заявителя")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string ClientDocumentFound
        {
            get => clientDocumentFound;
            set
            {
                if (string.Equals(clientDocumentFound, value, StringComparison.Ordinal)) return;
                clientDocumentFound = value;

                On(nameof(ClientDocumentFound));
            }
        }

        #endregion

        #region Паспорт, серия номер из файла (auto)

        /// <summary>
        /// Passport series and number as text, at most 300 characters; optional, so null passes
        /// validation.
        /// </summary>
        private string passport;

        /// <summary>
        /// Паспорт, серия номер
        /// </summary>
        [Display(Name = "Паспорт, серия номер из файла")]
        [MappingName("Паспорт, серия номер")]
        [StringLength(300)]
        public string Passport
        {
            get => passport;
            set
            {
                if (string.Equals(passport, value, StringComparison.Ordinal)) return;
                passport = value;

                On(nameof(Passport));
            }
        }

        #endregion

        #region Паспорт, выдан из файла (auto)

        /// <summary>
        /// Passport issuer text, at most 2000 characters; it is optional and has no computed
        /// counterpart.
        /// </summary>
        private string passportIssued;

        /// <summary>
        /// Паспорт, выдан
        /// </summary>
        [Display(Name = "Паспорт, выдан из файла")]
        [MappingName("Паспорт, выдан")]
        [StringLength(2000)]
        public string PassportIssued
        {
            get => passportIssued;
            set
            {
                if (string.Equals(passportIssued, value, StringComparison.Ordinal)) return;
                passportIssued = value;

                On(nameof(PassportIssued));
            }
        }

        #endregion

        #endregion

        #region ОГРН

        #region ОГРН из файла (auto)

        /// <summary>
        /// OGRN text, capped at 15 characters by StringLength. A value with spaces or separators
        /// added can go over the cap and fail validation even when it has the right number of
        /// digits.
        /// </summary>
        private string ogrn;

        /// <summary>
        /// ОГРН (для юр.лиц)
        /// </summary>
        [Display(Name = "ОГРН из файла")]
        [MappingName("ОГРН (для юр.лиц)")]
        [StringLength(15)]
        public string Ogrn
        {
            get => ogrn;
            set
            {
                if (string.Equals(ogrn, value, StringComparison.Ordinal)) return;
                ogrn = value;

                On(nameof(Ogrn));
            }
        }

        #endregion

        #region ОГРН (computed)

        /// <summary>
        /// Computed OGRN. It has no length limit, unlike its 15-character source field Ogrn.
        /// </summary>
        private string ogrnFound;

        /// <summary>
        /// ОГРН
        /// </summary>
        [Display(Name = "ОГРН")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string OgrnFound
        {
            get => ogrnFound;
            set
            {
                if (string.Equals(ogrnFound, value, StringComparison.Ordinal)) return;
                ogrnFound = value;

                On(nameof(OgrnFound));
            }
        }

        #endregion

        #endregion

        #region Адрес

        #region Адрес из файла (auto)

        /// <summary>
        /// Raw address text, at most 2000 characters; optional.
        /// </summary>
        private string address;

        /// <summary>
        /// Адрес
        /// </summary>
        [Display(Name = "Адрес из файла")]
        [MappingName("Адрес")]
        [StringLength(2000)]
        public string Address
        {
            get => address;
            set
            {
                if (string.Equals(address, value, StringComparison.Ordinal)) return;
                address = value;

                On(nameof(Address));
            }
        }

        #endregion

        #region Адрес (computed)

        /// <summary>
        /// Computed address, with the same 2000-character cap as Address, so a value that fits the
        /// raw field also fits here.
        /// </summary>
        private string addressFound;

        /// <summary>
        /// Адрес
        /// </summary>
        [Display(Name = "Адрес")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(2000)]
        public string AddressFound
        {
            get => addressFound;
            set
            {
                if (string.Equals(addressFound, value, StringComparison.Ordinal)) return;
                addressFound = value;

                On(nameof(AddressFound));
            }
        }

        #endregion

        #endregion

        #region ИНН из файла (auto)

        /// <summary>
        /// INN as text, up to 50 characters. Keeping it a string preserves leading zeros that a
        /// numeric column would drop; it has no computed partner.
        /// </summary>
        private string inn;

        /// <summary>
        /// ИНН
        /// </summary>
        [Display(Name = "ИНН из файла")]
        [MappingName("ИНН")]
        [StringLength(50)]
        public string Inn
        {
            get => inn;
            set
            {
                if (string.Equals(inn, value, StringComparison.Ordinal)) return;
                inn = value;

                On(nameof(Inn));
            }
        }

        #endregion

        #region СНИЛС из файла (auto)

        /// <summary>
        /// SNILS as text, up to 50 characters, so separators such as dashes and spaces can stay in
        /// the value; it has no computed partner.
        /// </summary>
        private string snils;

        /// <summary>
        /// СНИЛС
        /// </summary>
        [Display(Name = "СНИЛС из файла")]
        [MappingName("СНИЛС")]
        [StringLength(50)]
        public string Snils
        {
            get => snils;
            set
            {
                if (string.Equals(snils, value, StringComparison.Ordinal)) return;
                snils = value;

                On(nameof(Snils));
            }
        }

        #endregion

        #region ТС

        #region Марка из файла (auto)

        /// <summary>
        /// Required raw brand text, up to 500 characters. BrandIdFound holds the resolved id as an
        /// int, not as text.
        /// </summary>
        private string brand;

        /// <summary>
        /// Марка
        /// </summary>
        [Display(Name = "Марка из файла")]
        [MappingName("Марка")]
        [StringLength(500)]
        [Required]
        public string Brand
        {
            get => brand;
            set
            {
                if (string.Equals(brand, value, StringComparison.Ordinal)) return;
                brand = value;

                On(nameof(Brand));
            }
        }

        #endregion

        #region Модель из файла (auto)

        /// <summary>
        /// Required raw model text, up to 500 characters; its computed partner is ModelIdFound.
        /// </summary>
        private string model;

        /// <summary>
        /// Модель
        /// </summary>
        [Display(Name = "Модель из файла")]
        [MappingName("Модель")]
        [StringLength(500)]
        [Required]
        public string Model
        {
            get => model;
            set
            {
                if (string.Equals(model, value, StringComparison.Ordinal)) return;
                model = value;

                On(nameof(Model));
            }
        }

        #endregion

        #region Номер кузова из файла (auto)

        /// <summary>
        /// Required body/VIN text, limited to 50 characters, so it can hold more than a
        /// 17-character VIN but not a long free-text note.
        /// </summary>
        private string vin;

        /// <summary>
        /// Кузов, VIN
        /// </summary>
        [Display(Name = "Номер кузова из файла")]
        [MappingName("Кузов, VIN")]
        [StringLength(50)]
        [Required]
        public string Vin
        {
            get => vin;
            set
            {
                if (string.Equals(vin, value, StringComparison.Ordinal)) return;
                vin = value;

                On(nameof(Vin));
            }
        }

        #endregion

        #region Доп. кузов из файла (auto)

        /// <summary>
        /// Raw body type text, up to 50 characters. Its resolved form is the nullable id
        /// BodyKindIdFound.
        /// </summary>
        private string bodyType;

        /// <summary>
        /// Тип кузова
        /// </summary>
        [Display(Name = "Доп. кузов из файла")]
        [MappingName("Тип кузова")]
        [StringLength(50)]
        public string BodyType
        {
            get => bodyType;
            set
            {
                if (string.Equals(bodyType, value, StringComparison.Ordinal)) return;
                bodyType = value;

                On(nameof(BodyType));
            }
        }

        #endregion

        #region Марка (computed)

        /// <summary>
        /// Computed brand id, with a Source attribute naming VehicleBrandModel's Id and Name.
        /// </summary>
        private int? brandIdFound;

        /// <summary>
        /// Марка
        /// </summary>
        [Display(Name = "Марка")]
        [Source(typeof(Vehicle.VehicleBrandModel), nameof(Vehicle.VehicleBrandModel.Id), nameof(Vehicle.VehicleBrandModel.Name))]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? BrandIdFound
        {
            get => brandIdFound;
            set
            {
                // Same lifted int? comparison as the other id setters; setting the current id
                // again does not reach On.
                if (brandIdFound == value) return;
                brandIdFound = value;

                On(nameof(BrandIdFound));
            }
        }

        #endregion

        #region Модель (computed)

        /// <summary>
        /// Computed model id with a Source attribute naming VehicleModelModel; ModelIdFoundLookup
        /// further down is a separate, hidden object-typed property.
        /// </summary>
        private int? modelIdFound;

        /// <summary>
        /// Модель
        /// </summary>
        [Display(Name = "Модель")]
        [Source(typeof(Vehicle.VehicleModelModel), nameof(Vehicle.VehicleModelModel.Id), nameof(Vehicle.VehicleModelModel.Name))]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? ModelIdFound
        {
            get => modelIdFound;
            set
            {
                if (modelIdFound == value) return;
                modelIdFound = value;

                On(nameof(ModelIdFound));
            }
        }

        #endregion

        #region Номер кузова VIN (computed)

        /// <summary>
        /// Computed VIN text with no StringLength, unlike the 50-character raw Vin.
        /// </summary>
        private string vinFound;

        /// <summary>
        /// Номер кузова VIN
        /// </summary>
        [Display(Name = "Номер кузова VIN")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string VinFound
        {
            get => vinFound;
            set
            {
                if (string.Equals(vinFound, value, StringComparison.Ordinal)) return;
                vinFound = value;

                On(nameof(VinFound));
            }
        }

        #endregion

        #region Кузов (computed)

        /// <summary>
        /// Computed body kind id. It carries no Source attribute, unlike the brand, model and
        /// engine ids; BodyKindIdFoundLookup is a separate hidden object property.
        /// </summary>
        private int? bodyKindIdFound;

        /// <summary>
        /// Кузов
        /// </summary>
        [Display(Name = "Кузов")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? BodyKindIdFound
        {
            get => bodyKindIdFound;
            set
            {
                if (bodyKindIdFound == value) return;
                bodyKindIdFound = value;

                On(nameof(BodyKindIdFound));
            }
        }

        #endregion

        #region Чек-лист (computed)

        /// <summary>
        /// Computed checklist id, with a Source attribute naming DocChecklistModel's Id and Name;
        /// it has no raw counterpart read from the file.
        /// </summary>
        private int? docChecklistId;

        /// <summary>
        /// Чек-лист
        /// </summary>
        [Display(Name = "Чек-лист")]
        [Source(typeof(DocChecklistModel), nameof(DocChecklistModel.Id), nameof(DocChecklistModel.Name))]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? DocChecklistId
        {
            get => docChecklistId;
            set
            {
                if (docChecklistId == value) return;
                docChecklistId = value;

                On(nameof(DocChecklistId));
            }
        }

        #endregion

        #region Год выпуска из файла (auto)

        /// <summary>
        /// Required year text limited to 4 characters: "2015" passes, while "2015 г." (7
        /// characters) fails StringLength. The typed year is kept separately in ReleaseYearFound.
        /// </summary>
        private string releaseYear;

        /// <summary>
        /// Год выпуска
        /// </summary>
        [Display(Name = "Год выпуска из файла")]
        [MappingName("Год выпуска")]
        [StringLength(4)]
        [Required]
        public string ReleaseYear
        {
            get => releaseYear;
            set
            {
                if (string.Equals(releaseYear, value, StringComparison.Ordinal)) return;
                releaseYear = value;

                On(nameof(ReleaseYear));
            }
        }

        #endregion

        #region Тип автомобиля из файла (auto)

        /// <summary>
        /// Required combined vehicle description, up to 2000 characters; its MappingName lists
        /// type, brand, model, category, year, engine, body and class in one string.
        /// </summary>
        private string vehicleDescription;

        /// <summary>
        /// Автомобиль тип, марка, модель категория год двигатель тип, кузов, класс
        /// </summary>
        [Display(Name = "Тип автомобиля из файла")]
        [MappingName("Автомобиль тип, марка, модель категория год двигатель тип, кузов, класс")]
        [StringLength(2000)]
        [Required]
        public string VehicleDescription
        {
            get => vehicleDescription;
            set
            {
                if (string.Equals(vehicleDescription, value, StringComparison.Ordinal)) return;
                vehicleDescription = value;

                On(nameof(VehicleDescription));
            }
        }

        #endregion

        #region Год выпуска (computed)

        /// <summary>
        /// Computed year as int?, separate from the 4-character ReleaseYear text; null means no
        /// value has been loaded.
        /// </summary>
        private int? releaseYearFound;

        /// <summary>
        /// Год выпуска
        /// </summary>
        [Display(Name = "Год выпуска")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? ReleaseYearFound
        {
            get => releaseYearFound;
            set
            {
                if (releaseYearFound == value) return;
                releaseYearFound = value;

                On(nameof(ReleaseYearFound));
            }
        }

        #endregion

        #region Двигатель (computed)

        /// <summary>
        /// Computed engine id, with a Source attribute naming VehicleEngineModel's Id and Name.
        /// </summary>
        private int? engineIdFound;

        /// <summary>
        /// Двигатель/тип двигателя
        /// </summary>
        [Display(Name = "Двигатель")]
        [Source(typeof(Vehicle.VehicleEngineModel), nameof(Vehicle.VehicleEngineModel.Id), nameof(Vehicle.VehicleEngineModel.Name))]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? EngineIdFound
        {
            get => engineIdFound;
            set
            {
                if (engineIdFound == value) return;
                engineIdFound = value;

                On(nameof(EngineIdFound));
            }
        }

        #endregion

        #region Объем из файла (auto)

        /// <summary>
        /// Engine capacity as raw text, up to 20 characters; the typed value is EngineCapacityFound
        /// as int?.
        /// </summary>
        private string engineCapacity;

        /// <summary>
        /// Объем
        /// </summary>
        [Display(Name = "Объем из файла")]
        [MappingName("Объем")]
        [StringLength(20)]
        public string EngineCapacity
        {
            get => engineCapacity;
            set
            {
                if (string.Equals(engineCapacity, value, StringComparison.Ordinal)) return;
                engineCapacity = value;

                On(nameof(EngineCapacity));
            }
        }

        #endregion

        #region Мощность из файла (auto)

        /// <summary>
        /// Power in kW as raw text, up to 20 characters. Its computed partner is a decimal? because
        /// the value can have a fractional part.
        /// </summary>
        private string powerKw;

        /// <summary>
        /// Мощность ДВС в кВт
        /// </summary>
        [Display(Name = "Мощность из файла")]
        [MappingName("Мощность ДВС в кВт")]
        [StringLength(20)]
        public string PowerKw
        {
            get => powerKw;
            set
            {
                if (string.Equals(powerKw, value, StringComparison.Ordinal)) return;
                powerKw = value;

                On(nameof(PowerKw));
            }
        }

        #endregion

        #region СНАР МАССА из файла (auto)

        /// <summary>
        /// Required curb-weight text, up to 20 characters; the typed value is WeightFound.
        /// </summary>
        private string weight;

        /// <summary>
        /// СНАР МАССА
        /// </summary>
        [Display(Name = "СНАР МАССА из файла")]
        [MappingName("СНАР МАССА")]
        [StringLength(20)]
        [Required]
        public string Weight
        {
            get => weight;
            set
            {
                if (string.Equals(weight, value, StringComparison.Ordinal)) return;
                weight = value;

                On(nameof(Weight));
            }
        }

        #endregion

        #region РММ из файла (auto)

        /// <summary>
        /// Required maximum-weight text, up to 20 characters; the typed value is MaxWeightFound.
        /// </summary>
        private string maxWeight;

        /// <summary>
        /// РММ
        /// </summary>
        [Display(Name = "РММ из файла")]
        [MappingName("РММ")]
        [StringLength(20)]
        [Required]
        public string MaxWeight
        {
            get => maxWeight;
            set
            {
                if (string.Equals(maxWeight, value, StringComparison.Ordinal)) return;
                maxWeight = value;

                On(nameof(MaxWeight));
            }
        }

        #endregion

        #region Двигатель из файла (auto)

        /// <summary>
        /// Raw engine text, up to 250 characters; optional, and resolved separately into
        /// EngineIdFound.
        /// </summary>
        private string engine;

        /// <summary>
        /// Двигатель
        /// </summary>
        [Display(Name = "Двигатель из файла")]
        [MappingName("Двигатель")]
        [StringLength(250)]
        public string Engine
        {
            get => engine;
            set
            {
                if (string.Equals(engine, value, StringComparison.Ordinal)) return;
                engine = value;

                On(nameof(Engine));
            }
        }

        #endregion

        #region Объем (computed)

        /// <summary>
        /// Computed capacity as int?, so a whole number is the only value it can hold.
        /// </summary>
        private int? engineCapacityFound;

        /// <summary>
        /// Объем
        /// </summary>
        [Display(Name = "Объем")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? EngineCapacityFound
        {
            get => engineCapacityFound;
            set
            {
                if (engineCapacityFound == value) return;
                engineCapacityFound = value;

                On(nameof(EngineCapacityFound));
            }
        }

        #endregion

        #region Мощность (computed)

        /// <summary>
        /// Computed power as decimal?, the only decimal property in the class.
        /// </summary>
        private decimal? powerKwFound;

        /// <summary>
        /// Мощность
        /// </summary>
        [Display(Name = "Мощность")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public decimal? PowerKwFound
        {
            get => powerKwFound;
            set
            {
                // Decimal equality compares value, not scale: replacing 55.0m with 55.00m returns
                // here without calling On, even though the stored scale stays the old one.
                if (powerKwFound == value) return;
                powerKwFound = value;

                On(nameof(PowerKwFound));
            }
        }

        #endregion

        #region СНАР МАССА (computed)

        /// <summary>
        /// Computed curb weight as int?.
        /// </summary>
        private int? weightFound;

        /// <summary>
        /// СНАР МАССА
        /// </summary>
        [Display(Name = "СНАР МАССА")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? WeightFound
        {
            get => weightFound;
            set
            {
                if (weightFound == value) return;
                weightFound = value;

                On(nameof(WeightFound));
            }
        }

        #endregion

        #region РММ (computed)

        /// <summary>
        /// Computed maximum weight as int?.
        /// </summary>
        private int? maxWeightFound;

        /// <summary>
        /// РММ
        /// </summary>
        [Display(Name = "РММ")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? MaxWeightFound
        {
            get => maxWeightFound;
            set
            {
                if (maxWeightFound == value) return;
                maxWeightFound = value;

                On(nameof(MaxWeightFound));
            }
        }

        #endregion

        #endregion

        #region ГЛОНАСС/ГПС

        #region ИД абонентского терминала из файла (auto)

        /// <summary>
        /// Raw terminal identifier text, up to 500 characters; its MappingName refers to an ICCID,
        /// while its Display name is shorter.
        /// </summary>
        private string glonassId;

        /// <summary>
        /// ИД абонентского терминала
        /// </summary>
        [Display(Name = "ИД абонентского терминала из файла")]
        [MappingName("Идентификационный номер (ICCID) абонентского терминала")]
        [StringLength(500)]
        public string GlonassId
        {
            get => glonassId;
            set
            {
                if (string.Equals(glonassId, value, StringComparison.Ordinal)) return;
                glonassId = value;

                On(nameof(GlonassId));
            }
        }

        #endregion

        #region Модель устройства из файла (auto)

        /// <summary>
        /// Raw device model text, up to 500 characters.
        /// </summary>
        private string glonassModel;

        /// <summary>
        /// Модель устройства
        /// </summary>
        [Display(Name = "Модель устройства из файла")]
        [MappingName("Модель устройства")]
        [StringLength(500)]
        public string GlonassModel
        {
            get => glonassModel;
            set
            {
                if (string.Equals(glonassModel, value, StringComparison.Ordinal)) return;
                glonassModel = value;

                On(nameof(GlonassModel));
            }
        }

        #endregion

        #region ИД абонентского терминала (computed)

        /// <summary>
        /// Computed terminal identifier, capped at 500 characters like its source, so it stays a
        /// string and is not turned into an id.
        /// </summary>
        private string glonassIdFound;

        /// <summary>
        /// ИД абонентского терминала
        /// </summary>
        [Display(Name = "ИД абонентского терминала")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(500)]
        public string GlonassIdFound
        {
            get => glonassIdFound;
            set
            {
                if (string.Equals(glonassIdFound, value, StringComparison.Ordinal)) return;
                glonassIdFound = value;

                On(nameof(GlonassIdFound));
            }
        }

        #endregion

        #region Модель устройства (computed)

        /// <summary>
        /// Computed device model text, with the same 500-character cap as GlonassModel.
        /// </summary>
        private string glonassModelFound;

        /// <summary>
        /// Модель устройства
        /// </summary>
        [Display(Name = "Модель устройства")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(500)]
        public string GlonassModelFound
        {
            get => glonassModelFound;
            set
            {
                if (string.Equals(glonassModelFound, value, StringComparison.Ordinal)) return;
                glonassModelFound = value;

                On(nameof(GlonassModelFound));
            }
        }

        #endregion

        #endregion

        #region Тех. информация по строкам

        #region Файл #

        /// <summary>
        /// Non-nullable file id, so an unset row holds 0 and not null. It carries a Source
        /// attribute naming FileModel's Id and Name and is hidden by ColumnInvisible.
        /// </summary>
        private int fileId;

        /// <summary>
        /// Файл
        /// </summary>
        [MappingName("Файл #")]
        [ColumnInvisible(true)]
        [Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Name))]
        public int FileId
        {
            get => fileId;
            set
            {
                // Plain int comparison: setting 0 on a new instance returns here and does not
                // reach On.
                if (fileId == value) return;
                fileId = value;

                On(nameof(FileId));
            }
        }

        #endregion

        #region № строки

        /// <summary>
        /// Position of the row within its file; together with FileId it identifies where the row
        /// came from. Like FileId, it defaults to 0 and is not nullable.
        /// </summary>
        private int rowIndex;

        /// <summary>
        /// № строки
        /// </summary>
        [MappingName("№ строки")]
        public int RowIndex
        {
            get => rowIndex;
            set
            {
                if (rowIndex == value) return;
                rowIndex = value;

                On(nameof(RowIndex));
            }
        }

        #endregion

        #endregion

        #region Тех. информация для заполнения справочников (computed)

        /// <summary>
        /// Object-typed companion to ModelIdFound. It is Computed, so Entity Framework does not
        /// write it, and is marked hidden by ColumnInvisible and PropertyInvisible. ReadOnly(true)
        /// is only a component-model hint; the public setter below still assigns.
        /// </summary>
        private object modelIdFoundLookup;

        /// <summary>
        /// Модель
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ReadOnly(true)]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public object ModelIdFoundLookup
        {
            get => modelIdFoundLookup;
            set
            {
                // Static object.Equals uses the runtime type's Equals: two boxed ints 5 are equal
                // and return here, while a boxed int 5 and a boxed long 5 differ and reach On.
                if (Equals(modelIdFoundLookup, value)) return;
                modelIdFoundLookup = value;

                On(nameof(ModelIdFoundLookup));
            }
        }

        /// <summary>
        /// Hidden object companion to BodyKindIdFound, with the same Computed, ReadOnly and
        /// invisibility attributes and the same Equals-based setter check.
        /// </summary>
        private object bodyKindIdFoundLookup;

        /// <summary>
        /// Кузов
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ReadOnly(true)]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public object BodyKindIdFoundLookup
        {
            get => bodyKindIdFoundLookup;
            set
            {
                if (Equals(bodyKindIdFoundLookup, value)) return;
                bodyKindIdFoundLookup = value;

                On(nameof(BodyKindIdFoundLookup));
            }
        }

        /// <summary>
        /// Hidden object companion to EngineIdFound; it follows the same pattern as the two Lookup
        /// properties above.
        /// </summary>
        private object engineIdFoundLookup;

        /// <summary>
        /// Двигатель
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ReadOnly(true)]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public object EngineIdFoundLookup
        {
            get => engineIdFoundLookup;
            set
            {
                if (Equals(engineIdFoundLookup, value)) return;
                engineIdFoundLookup = value;

                On(nameof(EngineIdFoundLookup));
            }
        }

        #endregion

        #endregion
    }
}
