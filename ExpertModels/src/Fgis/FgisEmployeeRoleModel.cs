/*
 * Defines the fgis_employee_roles record, which links a required FgisEmployeeModel id to an
 * optional StaffModel id and an optional signature type. The id fields and StaffType are writable.
 * LaboratoryName, FgisEmployeeName, StaffName and DisplayName are marked database-computed, so
 * Entity Framework leaves them out of inserts and updates and fills them only when rows are read.
 * Every setter returns early when the new value equals the stored one; otherwise it stores the
 * value and calls OnPropertyChanged with the property name.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Laboratory;

namespace ExpertModels.Fgis
{
    [Table("fgis_employee_roles")]
    [Display(Name = "ФГИС Роли сотрудников")]
    [UseView]
    [MenuPath("RefMenu|ФГИС", order: 999, false, name: "Роли сотрудников", MenuFormType.List)]
    public class FgisEmployeeRoleModel : FgisBaseModel
    {
        /// <summary>
        /// Computed by the database and given no RefSource here. A value assigned in code is not
        /// written back when the record is saved.
        /// </summary>
        [Display(Name = "Лаборатория")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string LaboratoryName
        {
            get { return _LaboratoryName; }
            set
            {
                // String == compares content, not references, so assigning an equal string taken
                // from a fresh query raises no notification. Assigning null over null also returns
                // here.
                if (_LaboratoryName == value)
                    return;

                _LaboratoryName = value;
                OnPropertyChanged(nameof(LaboratoryName));
            }
        }
        private string _LaboratoryName;

        /// <summary>
        /// The value is a non-nullable int, so a new instance holds 0 until it is set. Source
        /// points the value at FgisEmployeeModel's Id, with Name as the text shown for it.
        /// </summary>
        [Display(Name = "ФГИС Сотрудник #")]
        [Required]
        [Source(typeof(FgisEmployeeModel), "Id", "Name")]
        [ColumnInvisible(invisible: true)]
        public int FgisEmployeeId
        {
            get { return _FgisEmployeeId; }
            set
            {
                if (_FgisEmployeeId == value)
                    return;

                _FgisEmployeeId = value;
                OnPropertyChanged(nameof(FgisEmployeeId));
            }
        }
        private int _FgisEmployeeId;

        /// <summary>
        /// Filled from the database on read like the other computed names. Changing it locally has
        /// no effect on what gets stored.
        /// </summary>
        [Display(Name = "ФГИС Сотрудник")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string FgisEmployeeName
        {
            get { return _FgisEmployeeName; }
            set
            {
                if (_FgisEmployeeName == value)
                    return;

                _FgisEmployeeName = value;
                OnPropertyChanged(nameof(FgisEmployeeName));
            }
        }
        private string _FgisEmployeeName;

        /// <summary>
        /// Nullable, so a role can exist without a staff link. The lifted == in the setter treats
        /// null to null as unchanged, while null to 5 or 5 to null counts as a change and notifies.
        /// </summary>
        [Display(Name = "Сотрудник #")]
        [Source(typeof(StaffModel), "Id", "Name")]
        [ColumnInvisible(invisible: true)]
        public int? StaffId
        {
            get { return _StaffId; }
            set
            {
                if (_StaffId == value)
                    return;

                _StaffId = value;
                OnPropertyChanged(nameof(StaffId));
            }
        }
        private int? _StaffId;

        /// <summary>
        /// RefSource pairs this text with StaffId and StaffModel's Name. It stays empty after a
        /// local StaffId change until the row is read again from the database.
        /// </summary>
        [Display(Name = "Сотрудник")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource("StaffId", "Name")]
        public string StaffName
        {
            get { return _StaffName; }
            set
            {
                if (_StaffName == value)
                    return;

                _StaffName = value;
                OnPropertyChanged(nameof(StaffName));
            }
        }
        private string _StaffName;

        /// <summary>
        /// A nullable enum, where null means no signature type has been chosen. The setter compares
        /// underlying values, so assigning the member that is already stored is ignored.
        /// </summary>
        [Display(Name = "Тип подписи")]
        public StaffPlanType? StaffType
        {
            get { return _StaffType; }
            set
            {
                if (_StaffType == value)
                    return;

                _StaffType = value;
                OnPropertyChanged(nameof(StaffType));
            }
        }
        private StaffPlanType? _StaffType;

        /// <summary>
        /// Hidden both as a column and as a property, and database-computed, so the application's
        /// own saves never write it.
        /// </summary>
        [Display(Name = "Наименование")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [ColumnInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (_DisplayName == value)
                    return;

                _DisplayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }
        private string _DisplayName;
    }
}
