/*
 * Defines the fgis_equipments record, which ties a required laboratory id and an optional
 * GaugeModel id to factory and inventory numbers. Each id field is paired with a database-computed
 * name field, LaboratoryName or GaugeName, that carries a RefSource pointing back at the id and
 * the Name column. Computed fields, including DisplayName, are excluded from Entity Framework
 * inserts and updates and are populated on read. Every setter skips values equal to the current
 * one and otherwise stores the value and calls OnPropertyChanged.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Laboratory;

namespace ExpertModels.Fgis
{
    [Table("fgis_equipments")]
    [Display(Name = "ФГИС Оборудование")]
    [UseView]
    [MenuPath("RefMenu|ФГИС", order: 999, false, name: "Оборудование", MenuFormType.List)]
    public class FgisEquipmentModel : FgisBaseModel
    {
        /// <summary>
        /// Required and non-nullable, so it starts at 0 on a new instance. DefaultValueName gives
        /// the key LaboratoryId, and Source names LaboratoryModel's Id and Name as the lookup.
        /// </summary>
        [Display(Name = "Лаборатория #")]
        [Required]
        [Source(typeof(LaboratoryModel), "Id", "Name")]
        [ColumnInvisible(invisible: true)]
        [DefaultValueName("LaboratoryId")]
        public int LaboratoryId
        {
            get { return _LaboratoryId; }
            set
            {
                if (_LaboratoryId == value)
                    return;

                _LaboratoryId = value;
                OnPropertyChanged(nameof(LaboratoryId));
            }
        }
        private int _LaboratoryId;

        /// <summary>
        /// Stays stale after a local LaboratoryId change until the row is reloaded, because the
        /// database computes it and saves do not send it.
        /// </summary>
        [Display(Name = "Лаборатория")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource("LaboratoryId", "Name")]
        public string LaboratoryName
        {
            get { return _LaboratoryName; }
            set
            {
                if (_LaboratoryName == value)
                    return;

                _LaboratoryName = value;
                OnPropertyChanged(nameof(LaboratoryName));
            }
        }
        private string _LaboratoryName;

        /// <summary>
        /// No Required or StringLength attribute, so null, empty and long values all pass
        /// validation here.
        /// </summary>
        [Display(Name = "ФГИС Заводской номер")]
        public string FactoryNumber
        {
            get { return _FactoryNumber; }
            set
            {
                if (_FactoryNumber == value)
                    return;

                _FactoryNumber = value;
                OnPropertyChanged(nameof(FactoryNumber));
            }
        }
        private string _FactoryNumber;

        /// <summary>
        /// Validated no differently from FactoryNumber: any string, including null, is accepted.
        /// </summary>
        [Display(Name = "ФГИС Инвентарный номер")]
        public string InventoryNumber
        {
            get { return _InventoryNumber; }
            set
            {
                if (_InventoryNumber == value)
                    return;

                _InventoryNumber = value;
                OnPropertyChanged(nameof(InventoryNumber));
            }
        }
        private string _InventoryNumber;

        /// <summary>
        /// Computed and hidden in both grid and property views, so it is read-only data from the
        /// application's point of view.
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

        /// <summary>
        /// Optional link to GaugeModel. A null value leaves GaugeName without a referenced row, and
        /// the lifted == in the setter treats null to null as no change.
        /// </summary>
        [Display(Name = "Оборудование #")]
        [Source(typeof(GaugeModel), "Id", "Name")]
        [ColumnInvisible(invisible: true)]
        public int? GaugeId
        {
            get { return _GaugeId; }
            set
            {
                if (_GaugeId == value)
                    return;

                _GaugeId = value;
                OnPropertyChanged(nameof(GaugeId));
            }
        }
        private int? _GaugeId;

        /// <summary>
        /// RefSource ties this text to GaugeId and GaugeModel's Name, and it is refreshed only when
        /// the record is read back.
        /// </summary>
        [Display(Name = "Оборудование")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource("GaugeId", "Name")]
        public string GaugeName
        {
            get { return _GaugeName; }
            set
            {
                if (_GaugeName == value)
                    return;

                _GaugeName = value;
                OnPropertyChanged(nameof(GaugeName));
            }
        }
        private string _GaugeName;
    }
}
