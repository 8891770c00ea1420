/*
 * Base for FGIS reference records that adds a nullable integer FGIS id and a text value to
 * BaseModel. Each setter notifies only on a real change, and Name is compared ordinally.
 */
using ExpertModels.Interfaces;
using System.Runtime.CompilerServices;

namespace ExpertModels.Fgis;

public class FgisBaseModel : BaseModel
{
    int? fgisId;

    [Display(Name = "ФГИС #")]
    public int? FgisId
    {
        get => fgisId;
        set
        {
            if (fgisId == value) return;
            fgisId = value;
            OnPropertyChanged();
        }
    }

    string? name;

    [Display(Name = "ФГИС Значение")]
    public string? Name
    {
        get => name;
        set
        {
            if (string.Equals(name, value, StringComparison.Ordinal)) return;
            name = value;
            OnPropertyChanged();
        }
    }


}
