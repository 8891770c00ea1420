/*
 * Defines the fgis_test_conditions record, adding an optional Path string to FgisBaseModel with a
 * change-checked setter.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Fgis
{
    [Table("fgis_test_conditions")]
    [Display(Name = "ФГИС Условия испытаний")]
    [MenuPath("RefMenu|ФГИС|НСИ", order: 999, false, name: "Условия испытаний", MenuFormType.List)]
    public class FgisTestConditionModel : FgisBaseModel
    {
        /// <summary>
        /// No Required or StringLength attribute, so null, empty and arbitrarily long values all
        /// pass validation.
        /// </summary>
        [Display(Name = "Путь")]
        public string Path
        {
            get { return _Path; }
            set
            {
                if (_Path == value)
                    return;

                _Path = value;
                OnPropertyChanged(nameof(Path));
            }
        }
        private string _Path;
    }
}
