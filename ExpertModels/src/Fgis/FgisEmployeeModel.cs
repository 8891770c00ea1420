/*
 * Holds an FGIS employee in the fgis_employees table. It adds to FgisBaseModel's id and value a
 * required laboratory link and a database-computed laboratory name. This mirrors the laboratory
 * pair in FgisAddressModel, but has no address link or usage flags.
 */
namespace ExpertModels.Fgis;

[Display(Name = "ФГИС Сотрудники")]
[Table("fgis_employees")]
[MenuPath("RefMenu|ФГИС", 999, false, "Сотрудники",
        MenuFormType.List)]
[UseView]
public class FgisEmployeeModel : FgisBaseModel
{
    int laboratoryId;

    [Display(Name = "Лаборатория #")]
    [Required]
    [Source(typeof(Laboratory.LaboratoryModel), "Id", "Name")]
    [ColumnInvisible(true)]
    [DefaultValueName(nameof(LaboratoryId))]
    public int LaboratoryId
    {
        // Setting the same id again returns early; for example, 5 to 5 is silent, while 5 to 7
        // stores and notifies.
        get => laboratoryId;
        set
        {
            if (laboratoryId == value) return;
            laboratoryId = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// RefSource names LaboratoryId through nameof, which ties this computed name to that id
    /// property at compile time.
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
            if (string.Equals(laboratoryName, value, StringComparison.Ordinal)) return;
            laboratoryName = value;
            OnPropertyChanged();
        }
    }



}
