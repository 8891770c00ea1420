/*
 * Holds one read-only row of equipment due for verification, tied to a laboratory address and
 * mapped to the gauges_upcoming table and the gauges_upcoming_vw view. Every property is marked
 * ReadOnly and PropertyInvisible, and all of them except LaboratoryAddressId are flagged as
 * database-computed, so their values come from storage rather than from edits made here. Each
 * setter compares the new value with its backing field and returns early on a match, so
 * OnPropertyChanged from BaseModel is raised only on a real change. The class Policy attribute
 * pairs LaboratoryAddressId with LaboratoryAddressPolicy.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory
{
    /// <summary>
    /// UseView is given an explicit view name here, while the other laboratory models in this
    /// namespace use UseView with no argument.
    /// </summary>
    [Display(Name = "Предстоящие поверки")]
    [Table("gauges_upcoming")]
    [UseView("gauges_upcoming_vw")]
    [Policy("LaboratoryAddressId", "LaboratoryAddressPolicy")]
    public class GaugeUpcomingModel : BaseModel
    {
        /// <summary>
        /// This is the only property without the Computed flag, and it is hidden both as a column
        /// and as a property. The class Policy attribute names it by the literal string
        /// LaboratoryAddressId, so renaming the property means changing that string as well.
        /// </summary>
        [Display(Name = "Адрес лаборатории #")]
        [ReadOnly(true)]
        [ColumnInvisible, PropertyInvisible]
        public int LaboratoryAddressId
        {
            get { return _laboratory_address_id; }
            // A new instance holds 0 here, so assigning 0 before any other value raises no change
            // notification.
            set { if (_laboratory_address_id == value) return; _laboratory_address_id = value; OnPropertyChanged(nameof(LaboratoryAddressId)); }
        }
        private int _laboratory_address_id;

        /// <summary>
        /// Unlike the id above, this name is not marked ColumnInvisible, so the address is
        /// represented by its text rather than its number.
        /// </summary>
        [Display(Name = "Адрес лаборатории")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? LaboratoryAddressName
        {
            get { return _laboratory_address_name; }
            // string.Equals with Ordinal treats two nulls as equal and compares character by
            // character, case-sensitively. For example, changing "A" to "a" raises the event, and
            // so does changing null to "".
            set { if (string.Equals(_laboratory_address_name, value, StringComparison.Ordinal)) return; _laboratory_address_name = value; OnPropertyChanged(nameof(LaboratoryAddressName)); }
        }
        private string? _laboratory_address_name;

        /// <summary>
        /// Name, CheckTo, DaysLeft and Zone are the only four properties given ColumnVisibleIndex,
        /// with arguments 1 to 4 in that order. Keep those numbers in step if another indexed
        /// property is added.
        /// </summary>
        [Display(Name = "Оборудование")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ColumnVisibleIndex(1)]
        public string? Name
        {
            get { return _name; }
            set { if (string.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; OnPropertyChanged(nameof(Name)); }
        }
        private string? _name;

        [Display(Name = "Наименование")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? GaugeName
        {
            get { return _gauge_name; }
            set { if (string.Equals(_gauge_name, value, StringComparison.Ordinal)) return; _gauge_name = value; OnPropertyChanged(nameof(GaugeName)); }
        }
        private string? _gauge_name;

        [Display(Name = "Обозначение в макете")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? Tag
        {
            get { return _tag; }
            set { if (string.Equals(_tag, value, StringComparison.Ordinal)) return; _tag = value; OnPropertyChanged(nameof(Tag)); }
        }
        private string? _tag;

        [Display(Name = "Инвентарный номер")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? InvNo
        {
            get { return _inv_no; }
            set { if (string.Equals(_inv_no, value, StringComparison.Ordinal)) return; _inv_no = value; OnPropertyChanged(nameof(InvNo)); }
        }
        private string? _inv_no;

        [Display(Name = "Заводской номер")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? FactoryNo
        {
            get { return _factory_no; }
            set { if (string.Equals(_factory_no, value, StringComparison.Ordinal)) return; _factory_no = value; OnPropertyChanged(nameof(FactoryNo)); }
        }
        private string? _factory_no;

        [Display(Name = "Место установки")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? InstallLocation
        {
            get { return _install_location; }
            set { if (string.Equals(_install_location, value, StringComparison.Ordinal)) return; _install_location = value; OnPropertyChanged(nameof(InstallLocation)); }
        }
        private string? _install_location;

        /// <summary>
        /// Stored as a nullable enum, so the absence of a kind stays distinct from the enum's zero
        /// member.
        /// </summary>
        [Display(Name = "Вид оборудования")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public GaugeKind? GaugeType
        {
            get { return _gauge_type; }
            // The lifted == on nullable enums treats null and null as equal. A change from null to
            // any member, including the zero member, counts as a change and raises the event.
            set { if (_gauge_type == value) return; _gauge_type = value; OnPropertyChanged(nameof(GaugeType)); }
        }
        private GaugeKind? _gauge_type;

        [Display(Name = "Вид контроля")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public MetrologicalControlKind? ControlType
        {
            get { return _control_type; }
            set { if (_control_type == value) return; _control_type = value; OnPropertyChanged(nameof(ControlType)); }
        }
        private MetrologicalControlKind? _control_type;

        [Display(Name = "Номер ГРСИ")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? GrsiNo
        {
            get { return _grsi_no; }
            set { if (string.Equals(_grsi_no, value, StringComparison.Ordinal)) return; _grsi_no = value; OnPropertyChanged(nameof(GrsiNo)); }
        }
        private string? _grsi_no;

        /// <summary>
        /// The value is a count of whole months, as both the property name and the label's unit
        /// say. Because it is nullable, a missing interval stays distinct from 0.
        /// </summary>
        [Display(Name = "МПИ, мес.")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int? CheckIntervalMonths
        {
            get { return _check_interval_months; }
            set { if (_check_interval_months == value) return; _check_interval_months = value; OnPropertyChanged(nameof(CheckIntervalMonths)); }
        }
        private int? _check_interval_months;

        [Display(Name = "Документ поверки")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? Document
        {
            get { return _document; }
            set { if (string.Equals(_document, value, StringComparison.Ordinal)) return; _document = value; OnPropertyChanged(nameof(Document)); }
        }
        private string? _document;

        /// <summary>
        /// The format string prints the day and month as two digits and the year as four, separated
        /// by dots. It affects only how the value is displayed, not the stored DateTime.
        /// </summary>
        [Display(Name = "Поверка с")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime? CheckFrom
        {
            get { return _check_from; }
            // DateTime equality compares ticks only, so a value that differs from the current one
            // only in Kind counts as equal and raises no notification.
            set { if (_check_from == value) return; _check_from = value; OnPropertyChanged(nameof(CheckFrom)); }
        }
        private DateTime? _check_from;

        [Display(Name = "Действует по")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ColumnVisibleIndex(2)]
        public DateTime? CheckTo
        {
            get { return _check_to; }
            set { if (_check_to == value) return; _check_to = value; OnPropertyChanged(nameof(CheckTo)); }
        }
        private DateTime? _check_to;

        /// <summary>
        /// DaysLeft is filled by the database like the other computed columns. This class does not
        /// derive it from CheckTo or any other property.
        /// </summary>
        [Display(Name = "Осталось дней")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ColumnVisibleIndex(3)]
        public int? DaysLeft
        {
            get { return _days_left; }
            set { if (_days_left == value) return; _days_left = value; OnPropertyChanged(nameof(DaysLeft)); }
        }
        private int? _days_left;

        /// <summary>
        /// Unlike the other computed values, Zone is not nullable. A new instance therefore starts
        /// at default(CheckZone), the enum's zero value, until a value is assigned.
        /// </summary>
        [Display(Name = "Зона")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [ColumnVisibleIndex(4)]
        public CheckZone Zone
        {
            get { return _zone; }
            // Assigning that zero value to a fresh instance returns early, so no change
            // notification is raised for it.
            set { if (_zone == value) return; _zone = value; OnPropertyChanged(nameof(Zone)); }
        }
        private CheckZone _zone;

        /// <summary>
        /// ArshinId is held as text and hidden both as a column and as a property, like GaugeName,
        /// FactoryNo and InstallLocation above.
        /// </summary>
        [Display(Name = "Запись в Аршине")]
        [ReadOnly(true)]
        [PropertyInvisible, ColumnInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? ArshinId
        {
            get { return _arshin_id; }
            set { if (string.Equals(_arshin_id, value, StringComparison.Ordinal)) return; _arshin_id = value; OnPropertyChanged(nameof(ArshinId)); }
        }
        private string? _arshin_id;

        /// <summary>
        /// FundState is free text rather than an enum, so its setter uses the same ordinal,
        /// case-sensitive comparison as the other strings.
        /// </summary>
        [Display(Name = "Состояние в фонде")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? FundState
        {
            get { return _fund_state; }
            set { if (string.Equals(_fund_state, value, StringComparison.Ordinal)) return; _fund_state = value; OnPropertyChanged(nameof(FundState)); }
        }
        private string? _fund_state;
    }
}
