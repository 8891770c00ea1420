/*
 * Defines the fgis_norm_docs record, adding a nullable IsMethod flag to FgisBaseModel with the
 * same change-checked setter pattern.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Fgis
{
    [Table("fgis_norm_docs")]
    [Display(Name = "ФГИС Нормативные документы")]
    [MenuPath("RefMenu|ФГИС|НСИ", order: 999, false, name: "Нормативные документы", MenuFormType.List)]
    public class FgisNormDocModel : FgisBaseModel
    {
        /// <summary>
        /// Has three states, null, true and false. Null to false counts as a change and notifies,
        /// because lifted == returns false for that pair.
        /// </summary>
        [Display(Name = "Это метод")]
        public bool? IsMethod
        {
            get { return _IsMethod; }
            set
            {
                if (_IsMethod == value)
                    return;

                _IsMethod = value;
                OnPropertyChanged(nameof(IsMethod));
            }
        }
        private bool? _IsMethod;
    }
}
