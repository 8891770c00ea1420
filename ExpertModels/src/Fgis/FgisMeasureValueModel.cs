/*
 * Defines the fgis_measure_values record on BaseModel with a single required Name. Its setter
 * stores changed values and calls OnPropertyChanged.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Fgis
{
    [Table("fgis_measure_values")]
    [Display(Name = "ФГИС Показатели (значения)")]
    [MenuPath("RefMenu|ФГИС", order: 999, false, name: "Показатели (значения)", MenuFormType.List)]
    public class FgisMeasureValueModel : BaseModel
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only strings by default, so "  " fails
        /// validation.
        /// </summary>
        [Display(Name = "Значение")]
        [Required]
        [UseMemo]
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value)
                    return;

                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        private string _Name;
    }
}
