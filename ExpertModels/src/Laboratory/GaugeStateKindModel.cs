/*
 * Maps the gauge_state_kinds table, a list of named states. Each state has two independent boolean
 * flags and an integer sort order. The setters notify only on an actual change.
 */
using ExpertModels.Attributes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Состояния оборудования")]
    [Table("gauge_state_kinds")]
    [UseView]
    [MenuPath("MetrologyMenu", 400, true, "Состояния оборудования")]
    public class GaugeStateKindModel : BaseModel
    {
        /// <summary>
        /// Required and limited to 150 characters, so a null, empty or 151-character name fails
        /// validation.
        /// </summary>
        private string name;
        [Display(Name = "Наименование")]
        [StringLength(150)]
        [Required]
        public string Name { get => name; set { if (name == value) return; name = value; OnPropertyChanged(nameof(Name)); } }

        /// <summary>
        /// The two flags are separate properties, and nothing in this class prevents both from
        /// being true.
        /// </summary>
        private bool isOperational;
        [Display(Name = "Допущено к применению")]
        [Required]
        public bool IsOperational { get => isOperational; set { if (isOperational == value) return; isOperational = value; OnPropertyChanged(nameof(IsOperational)); } }

        private bool isRetired;
        [Display(Name = "Выводит из учёта")]
        [Required]
        public bool IsRetired { get => isRetired; set { if (isRetired == value) return; isRetired = value; OnPropertyChanged(nameof(IsRetired)); } }

        private int sort;
        [Display(Name = "Порядок")]
        [Required]
        public int Sort { get => sort; set { if (sort == value) return; sort = value; OnPropertyChanged(nameof(Sort)); } }
    }
}
