/*
 * Maps the gauge_ranges table, where each row describes one measured parameter for a gauge type. A
 * row holds the parameter's range, unit and error limit as free text under fixed length limits,
 * plus an integer sort order. The type is referenced by GaugeTypeId, with a database-computed
 * display name. The setters use the same compare-then-notify pattern as the other models.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Диапазоны измерений")]
    [Table("gauge_ranges")]
    [UseView]
    [MenuPath("MetrologyMenu", 110, false, "Диапазоны измерений")]
    public class GaugeRangeModel : BaseModel
    {
        /// <summary>
        /// Required has no effect on a non-nullable int, so 0 passes validation when no type is
        /// chosen.
        /// </summary>
        private int gaugeTypeId;
        [Display(Name = "По классификатору #")]
        [Required]
        [Source(typeof(GaugeTypeModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int GaugeTypeId { get => gaugeTypeId; set { if (gaugeTypeId == value) return; gaugeTypeId = value; OnPropertyChanged(nameof(GaugeTypeId)); } }

        /// <summary>
        /// Declared as computed by the database and linked to GaugeTypeId through nameof, so the
        /// name is read back, not entered.
        /// </summary>
        private string gaugeTypeName;
        [Display(Name = "По классификатору")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(GaugeTypeId), "Name")]
        public string GaugeTypeName { get => gaugeTypeName; set { if (gaugeTypeName == value) return; gaugeTypeName = value; OnPropertyChanged(nameof(GaugeTypeName)); } }

        /// <summary>
        /// Required rejects null and, by default, an empty string. StringLength rejects anything
        /// over 300 characters, so 301 characters fail validation.
        /// </summary>
        private string parameterName;
        [Display(Name = "Параметр")]
        [StringLength(300)]
        [Required]
        public string ParameterName { get => parameterName; set { if (parameterName == value) return; parameterName = value; OnPropertyChanged(nameof(ParameterName)); } }

        /// <summary>
        /// The range is plain text rather than numeric bounds, so nothing here parses or checks it.
        /// </summary>
        private string rangeText;
        [Display(Name = "Диапазон измерения")]
        [StringLength(300)]
        public string RangeText { get => rangeText; set { if (rangeText == value) return; rangeText = value; OnPropertyChanged(nameof(RangeText)); } }

        private string measureUnit;
        [Display(Name = "Единица измерения")]
        [StringLength(50)]
        public string MeasureUnit { get => measureUnit; set { if (measureUnit == value) return; measureUnit = value; OnPropertyChanged(nameof(MeasureUnit)); } }

        /// <summary>
        /// At up to 1000 characters, this is the longest limit in this class.
        /// </summary>
        private string errorLimit;
        [Display(Name = "Погрешность измерений")]
        [StringLength(1000)]
        [UseMemo]
        public string ErrorLimit { get => errorLimit; set { if (errorLimit == value) return; errorLimit = value; OnPropertyChanged(nameof(ErrorLimit)); } }

        /// <summary>
        /// An int with default 0, so rows left unset all share order 0.
        /// </summary>
        private int sort;
        [Display(Name = "Порядок")]
        [Required]
        public int Sort { get => sort; set { if (sort == value) return; sort = value; OnPropertyChanged(nameof(Sort)); } }
    }
}
