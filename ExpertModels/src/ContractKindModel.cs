/*
 * Holds one row of the contract_kinds table, with a required name of at most 150 characters and an
 * integer ordering value. Each setter stores the new value and calls OnPropertyChanged only when
 * it differs from the current one.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ExpertModels;

[Display(Name = "Виды документов-оснований")]
[Table("contract_kinds")]
[UseView]
[MenuPath("MetrologyMenu", 320, false, "Виды документов-оснований")]
public class ContractKindModel : BaseModel
{
    private string _name;
    private int _sort;

    [Display(Name = "Наименование")]
    [StringLength(150)]
    [Required]
    public string Name
    {
        get { return _name; }
        set
        {
            // The ordinal comparison is case-sensitive, so changing only the letter case still
            // notifies, and null to empty also counts as a change.
            if (!String.Equals(_name, value, StringComparison.Ordinal))
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    [Display(Name = "Порядок")]
    [Required]
    public int Sort
    {
        get { return _sort; }
        set
        {
            // Validation accepts any int here, including 0, because Required cannot reject a value
            // type.
            if (_sort != value)
            {
                _sort = value;
                OnPropertyChanged(nameof(Sort));
            }
        }
    }
}
