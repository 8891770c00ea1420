/*
 * Maps one row of the gauges_checks table, a record of a check on a gauge. It holds the gauge id
 * with its database-computed name, a document string, and a start date and an end date. Two enum
 * values are validated against their enum types. The row also holds an optional header, the
 * checker, a suitability flag and an external record id. Two more read-only properties are
 * declared as computed by the database.
 */
using ExpertModels.Attributes;
using ExpertModels.Parameters;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Поверки оборудования")]
    [Table("gauges_checks")]
    [UseView]
    [Register]
    [MenuPath("MetrologyMenu|Регистры#30,false", 10, false, "Поверки")]
    public class GaugesCheckModel : BaseModel
    {
        /// <summary>
        /// Non-nullable, so [Required] always passes; an unassigned gauge id is 0.
        /// </summary>
        private int gaugeId;
        [Display(Name = "Оборудование #")]
        [Required]
        [Source(typeof(GaugeModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int GaugeId { get => gaugeId; set { if (gaugeId == value) return; gaugeId = value; OnPropertyChanged(nameof(GaugeId)); } }

        private string gaugeName;
        [Display(Name = "Оборудование")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(GaugeId), "Name")]
        public string GaugeName { get => gaugeName; set { if (gaugeName == value) return; gaugeName = value; OnPropertyChanged(nameof(GaugeName)); } }

        /// <summary>
        /// Required rejects null and, by default, an empty string; no length limit is set here.
        /// </summary>
        private string document;
        [Display(Name = "Документ поверки")]
        [Required]
        public string Document { get => document; set { if (document == value) return; document = value; OnPropertyChanged(nameof(Document)); } }

        /// <summary>
        /// DefaultValueName receives the string produced by nameof(DateTime.Now), which is the
        /// member name only, not a date value.
        /// </summary>
        private DateTime start;
        [Display(Name = "Дата от")]
        [Required]
        [DefaultValueName(nameof(DateTime.Now))]
        public DateTime Start { get => start; set { if (start == value) return; start = value; OnPropertyChanged(nameof(Start)); } }

        /// <summary>
        /// Nothing in this class checks that Expired falls after Start.
        /// </summary>
        private DateTime expired;
        [Display(Name = "Дата до")]
        [Required]
        public DateTime Expired { get => expired; set { if (expired == value) return; expired = value; OnPropertyChanged(nameof(Expired)); } }

        /// <summary>
        /// EnumDataType makes validation fail for any value not defined in DelimeterType. For
        /// example, an integer cast to the enum that matches no member is rejected.
        /// </summary>
        private DelimeterType delimeter;
        [Display(Name = "Разделитель док.поверки - даты поверки")]
        [Required]
        [EnumDataType(typeof(DelimeterType))]
        public DelimeterType Delimeter { get => delimeter; set { if (delimeter == value) return; delimeter = value; OnPropertyChanged(nameof(Delimeter)); } }

        /// <summary>
        /// Validated against GaugesCheckDateFormat in the same way as Delimeter.
        /// </summary>
        private GaugesCheckDateFormat format;
        [Display(Name = "Форматирование вывода даты поверки")]
        [Required]
        [EnumDataType(typeof(GaugesCheckDateFormat))]
        public GaugesCheckDateFormat Format { get => format; set { if (format == value) return; format = value; OnPropertyChanged(nameof(Format)); } }


        /// <summary>
        /// Nullable, so a check can be recorded without a header.
        /// </summary>
        private int? headerId;
        [Display(Name = "Заголовок документа #")]
        [Source(typeof(GlHeaderModel), "Id", "Name")]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public int? HeaderId { get => headerId; set { if (headerId == value) return; headerId = value; OnPropertyChanged(nameof(HeaderId)); } }

        private string checker;
        [Display(Name = "Поверитель")]
        [StringLength(300)]
        public string Checker { get => checker; set { if (checker == value) return; checker = value; OnPropertyChanged(nameof(Checker)); } }

        /// <summary>
        /// Initialized to true, so new rows start as suitable. Because the setter returns early on
        /// equal values, assigning true to a new object raises no notification.
        /// </summary>
        private bool isSuitable = true;
        [Display(Name = "Пригоден к применению")]
        [Required]
        public bool IsSuitable { get => isSuitable; set { if (isSuitable == value) return; isSuitable = value; OnPropertyChanged(nameof(IsSuitable)); } }

        /// <summary>
        /// Limited to 50 characters.
        /// </summary>
        private string arshinId;
        [Display(Name = "Запись в Аршине")]
        [StringLength(50)]
        public string ArshinId { get => arshinId; set { if (arshinId == value) return; arshinId = value; OnPropertyChanged(nameof(ArshinId)); } }

        /// <summary>
        /// Computed by the database and read-only, so the value is only read back. Unlike the name
        /// fields, it has no RefSource link to an id in this class.
        /// </summary>
        private bool isRevoked;
        [Display(Name = "Отозвана фондом")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public bool IsRevoked { get => isRevoked; set { if (isRevoked == value) return; isRevoked = value; OnPropertyChanged(nameof(IsRevoked)); } }

        /// <summary>
        /// Computed by the database like IsRevoked, and not tied to any id property shown here.
        /// </summary>
        private string laboratoryName;
        [Display(Name = "Лаборатория")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string LaboratoryName { get => laboratoryName; set { if (laboratoryName == value) return; laboratoryName = value; OnPropertyChanged(nameof(LaboratoryName)); } }
    }
}
