/*
 * Holds an FGIS consumer type in the fgis_consumer_types table. It derives from BaseModel directly
 * and declares its own FgisId as a string, where FgisBaseModel's is an int?. It also keeps
 * editable claim types, a database-computed claim-types name, and an individual-entrepreneur flag.
 * Every setter notifies only on an actual change.
 */
namespace ExpertModels.Fgis;

[Display(Name = "ФГИС Типы заказчиков")]
[Table("fgis_consumer_types")]
[MenuPath("RefMenu|ФГИС", 999, false, "Типы заказчиков",
    MenuFormType.List)]
public class FgisConsumerTypeModel : BaseModel
{
    /// <summary>
    /// Compared as ordinal text, so "01" and "1" are different ids and both trigger a notification
    /// when swapped.
    /// </summary>
    string? fgisId;

    [Display(Name = "ФГИС #")]
    public string? FgisId
    {
        get => fgisId;
        set
        {
            if (string.Equals(fgisId, value, StringComparison.Ordinal)) return;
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


    string? claimTypes;

    [Display(Name = "Типы заявки")]
    [ColumnInvisible(true)]
    public string? ClaimTypes
    {
        get => claimTypes;
        set
        {
            if (string.Equals(claimTypes, value, StringComparison.Ordinal)) return;
            claimTypes = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Shares its display name with ClaimTypes, but unlike ClaimTypes it is read-only and computed
    /// by the database.
    /// </summary>
    string? claimTypesName;

    [Display(Name = "Типы заявки")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ClaimTypesName
    {
        get => claimTypesName;
        set
        {
            if (string.Equals(claimTypesName, value, StringComparison.Ordinal)) return;
            claimTypesName = value;
            OnPropertyChanged();
        }
    }

    bool isIp;

    [Display(Name = "Индивидуальный предприниматель")]
    public bool IsIp
    {
        get => isIp;
        set
        {
            if (isIp == value) return;
            isIp = value;
            OnPropertyChanged();

        }
    }


}
