/*
 * Holds per-laboratory settings in fgis_laboratory_settings: a contact phone, a scan-folder path,
 * two upload switches, two number masks and a send delay. It derives from BaseModel rather than
 * FgisBaseModel, and Policy names LaboratoryId as the parameter for "LaboratoryPolicy". Only
 * LaboratoryName is database-computed; every other property is saved as set. Every setter returns
 * early on an equal value and otherwise stores the value and calls OnPropertyChanged.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Laboratory;

namespace ExpertModels.Fgis
{
    [Table("fgis_laboratory_settings")]
    [Display(Name = "ФГИС Настройки")]
    [UseView]
    [MenuPath("RefMenu|ФГИС", order: 999, false, name: "Настройки", MenuFormType.List)]
    [Policy(byParam: "LaboratoryId", policy: "LaboratoryPolicy")]
    public class FgisLaboratorySettingsModel : BaseModel
    {
        /// <summary>
        /// Required and non-nullable, so a new instance holds 0 until it is assigned. It is also
        /// the field the Policy attribute refers to by name.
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
        /// Computed from LaboratoryId through RefSource, so it is not sent on save and reflects the
        /// database only after a read.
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
        /// Free text with no length or format attribute, so null and empty strings pass validation.
        /// </summary>
        [Display(Name = "Телефон для ФГИС протоколов")]
        public string FgisPhone
        {
            get { return _FgisPhone; }
            set
            {
                if (_FgisPhone == value)
                    return;

                _FgisPhone = value;
                OnPropertyChanged(nameof(FgisPhone));
            }
        }
        private string _FgisPhone;

        /// <summary>
        /// Stored as a plain string. Nothing in this class checks that the directory exists.
        /// </summary>
        [Display(Name = "Путь до скан. протоколов")]
        [ChooseDirectory]
        public string PathToScanProtocols
        {
            get { return _PathToScanProtocols; }
            set
            {
                if (_PathToScanProtocols == value)
                    return;

                _PathToScanProtocols = value;
                OnPropertyChanged(nameof(PathToScanProtocols));
            }
        }
        private string _PathToScanProtocols;

        /// <summary>
        /// A bool cannot be null, so a new instance starts as false and an unset switch is saved as
        /// false.
        /// </summary>
        [Display(Name = "Выгружать ПИ")]
        [Required]
        public bool UsePi
        {
            get { return _UsePi; }
            set
            {
                if (_UsePi == value)
                    return;

                _UsePi = value;
                OnPropertyChanged(nameof(UsePi));
            }
        }
        private bool _UsePi;

        /// <summary>
        /// Follows the same rule as UsePi: a new instance starts as false.
        /// </summary>
        [Display(Name = "Выгружать ПТЭ")]
        [Required]
        public bool UsePte
        {
            get { return _UsePte; }
            set
            {
                if (_UsePte == value)
                    return;

                _UsePte = value;
                OnPropertyChanged(nameof(UsePte));
            }
        }
        private bool _UsePte;

        /// <summary>
        /// StringLength(200) makes validation reject a mask of 201 characters or more. The display
        /// name marks {{No}} as the number's place in the format.
        /// </summary>
        [Display(Name = "Формат номера ПИ ({{No}} - номер)")]
        [StringLength(200)]
        public string PiMask
        {
            get { return _PiMask; }
            set
            {
                if (_PiMask == value)
                    return;

                _PiMask = value;
                OnPropertyChanged(nameof(PiMask));
            }
        }
        private string _PiMask;

        /// <summary>
        /// Validated by the same 200-character limit as PiMask.
        /// </summary>
        [Display(Name = "Формат номера ПТЭ ПИ ({{No}} - номер)")]
        [StringLength(200)]
        public string PteMask
        {
            get { return _PteMask; }
            set
            {
                if (_PteMask == value)
                    return;

                _PteMask = value;
                OnPropertyChanged(nameof(PteMask));
            }
        }
        private string _PteMask;

        /// <summary>
        /// Range(0, int.MaxValue) rejects negative values, so -1 fails validation while 0 and any
        /// positive int pass. The default of 0 means no delay.
        /// </summary>
        [Display(Name = "Задержка при отправке, сек")]
        [System.ComponentModel.DataAnnotations.Range(0, int.MaxValue)]
        public int SendProtocolDelay
        {
            get { return _SendProtocolDelay; }
            set
            {
                if (_SendProtocolDelay == value)
                    return;

                _SendProtocolDelay = value;
                OnPropertyChanged(nameof(SendProtocolDelay));
            }
        }
        private int _SendProtocolDelay;
    }
}
