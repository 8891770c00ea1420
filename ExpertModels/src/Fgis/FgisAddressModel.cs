/*
 * Describes a test-site address record kept in the fgis_address table. It adds four things to
 * FgisBaseModel's id and value: a required laboratory link, an optional laboratory-address link, a
 * display name for each link, and two flags that pick which protocol kinds use the address. Each
 * setter stores the value and calls OnPropertyChanged only when the value differs from the current
 * one, so assigning an equal value raises nothing.
 */
namespace ExpertModels.Fgis;

[Display(Name = "ФГИС Адреса проведения испытаний")]
[Table("fgis_address")]
[MenuPath("RefMenu|ФГИС", 999, false, "Адреса",
        MenuFormType.List)]
[UseView]
public class FgisAddressModel : FgisBaseModel
{
    /// <summary>
    /// Backing field for LaboratoryId; being an int, a new record holds 0 here until a laboratory
    /// is assigned.
    /// </summary>
    int laboratoryId;

    [Display(Name = "Лаборатория #")]
    [Required]
    [Source(typeof(Laboratory.LaboratoryModel), "Id", "Name")]
    [ColumnInvisible(true)]
    [DefaultValueName(nameof(LaboratoryId))]
    public int LaboratoryId
    {
        get => laboratoryId;
        set
        {
            if (laboratoryId == value) return;
            laboratoryId = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The Computed option marks this name as produced by the database rather than by this model;
    /// RefSource ties it to LaboratoryId through nameof.
    /// </summary>
    string? laboratoryName;

    [Display(Name = "Лаборатория")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryId), "Name")]
    public string? LaboratoryName
    {
        get => laboratoryName;
        set
        {
            // Ordinal comparison is case-sensitive, so changing "Lab" to "lab" notifies, while
            // null to null counts as equal and returns early.
            if (string.Equals(laboratoryName, value, StringComparison.Ordinal)) return;
            laboratoryName = value;
            OnPropertyChanged();
        }
    }



    /// <summary>
    /// Nullable and not Required, so an address record may have no laboratory address at all; a
    /// null-to-null assignment does not notify.
    /// </summary>
    int? laboratoryAddressId;

    [Display(Name = "Адрес лаборатории #")]
    [Source(typeof(Laboratory.LaboratoryAddressModel), "Id", "Name")]
    [ColumnInvisible(true)]
    public int? LaboratoryAddressId
    {
        get => laboratoryAddressId;
        set
        {
            if (laboratoryAddressId == value) return;
            laboratoryAddressId = value;
            OnPropertyChanged();
        }
    }

    string? laboratoryAddressName;

    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryAddressId), "Name")]
    public string? LaboratoryAddressName
    {
        get => laboratoryAddressName;
        set
        {
            if (string.Equals(laboratoryAddressName, value, StringComparison.Ordinal)) return;
            laboratoryAddressName = value;
            OnPropertyChanged();
        }
    }


    bool usePi;

    [Display(Name = "Использовать для протоколов испытаний")]
    [Required]
    public bool UsePi
    {
        get => usePi;
        set
        {
            if (usePi == value) return;
            usePi = value;
            OnPropertyChanged();
        }
    }

    bool usePte;

    [Display(Name = "Использовать для протоколов тех.экспертизы")]
    [Required]
    public bool UsePte
    {
        get => usePte;
        set
        {
            if (usePte == value) return;
            usePte = value;
            OnPropertyChanged();
        }
    }


}
