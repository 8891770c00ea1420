/*
 * Defines the fgis_testing_methods record on BaseModel with a required Name and an optional
 * integer FgisId. Each setter stores only changed values and calls OnPropertyChanged.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Fgis
{
    [Table("fgis_testing_methods")]
    [Display(Name = "Методы испытаний ФГИС")]
    [MenuPath("RefMenu|ФГИС|НСИ", order: 999, false, name: "Методы испытаний", MenuFormType.List)]
    public class FgisTestingMethodModel : BaseModel
    {
        /// <summary>
        /// Required, so null, empty and whitespace-only names fail validation.
        /// </summary>
        [Display(Name = "Наименование")]
        [Required]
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

        /// <summary>
        /// Nullable, so a method can be saved with no FgisId at all. The lifted == treats null to
        /// null as unchanged.
        /// </summary>
        [Display(Name = "Идентификатор ФГИС")]
        public int? FgisId
        {
            get { return _FgisId; }
            set
            {
                if (_FgisId == value)
                    return;

                _FgisId = value;
                OnPropertyChanged(nameof(FgisId));
            }
        }
        private int? _FgisId;
    }
}
