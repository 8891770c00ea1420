/*
 * Maintenance document model mapped to the doc_maintenances table, with its menu, view and policy
 * settings given by class attributes. Each setter returns early when the new value equals the
 * stored one; otherwise it stores the value and calls OnPropertyChanged with the property name, so
 * listeners hear only real changes. Each id property has a read-only name partner, marked
 * database-computed and linked back to the id through RefSource.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Laboratory;

namespace ExpertModels.Documents;

/// <summary>
/// The policy names LaboratoryAddressId through nameof, so renaming that property keeps the
/// attribute in step.
/// </summary>
[Display(Name = "Акт технического обслуживания")]
[Table("doc_maintenances")]
[MenuPath("MetrologyMenu|Документы по оборудованию#20,true", 50)]
[UseView]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
public class DocMaintenanceModel : BaseDocModel
{
    /// <summary>
    /// Backing fields are private and, in this class, touched only by their properties, so no write
    /// can skip change notification.
    /// </summary>
    private DateTime dated;
    private int gaugeId;
    private string gaugeName;
    private int laboratoryAddressId;
    private string laboratoryAddressName;
    private int maintenanceKindId;
    private string maintenanceKindName;
    private DateTime? nextDate;
    private DateTime? nextDatePlan;
    private string executor;
    private string note;

    [Display(Name = "Дата")]
    [Required]
    [DefaultValueName("Now")]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime Dated
    {
        get => dated;
        set
        {
            // DateTime equality compares ticks only, so two values that differ only in Kind count
            // as unchanged and raise no event.
            if (Equals(dated, value))
                return;
            dated = value;
            OnPropertyChanged(nameof(Dated));
        }
    }

    /// <summary>
    /// Source points the id at GaugeModel with the default "Id" value member and "Name" display
    /// member; the id column is hidden and GaugeName is tied to it through RefSource.
    /// </summary>
    [Display(Name = "Оборудование #")]
    [Required]
    [Source(typeof(GaugeModel))]
    [ColumnInvisible]
    public int GaugeId
    {
        get => gaugeId;
        set
        {
            if (gaugeId == value)
                return;
            gaugeId = value;
            OnPropertyChanged(nameof(GaugeId));
        }
    }

    [Display(Name = "Оборудование")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(GaugeId), "Name")]
    public string GaugeName
    {
        get => gaugeName;
        set
        {
            // Ordinal comparison means a change in letter case alone still counts as new and
            // raises the event, while null against null counts as unchanged.
            if (string.Equals(gaugeName, value, StringComparison.Ordinal))
                return;
            gaugeName = value;
            OnPropertyChanged(nameof(GaugeName));
        }
    }

    /// <summary>
    /// Read-only and marked both ColumnInvisible and PropertyInvisible, yet this is the property
    /// the class Policy is keyed on.
    /// </summary>
    [Display(Name = "Адрес лаборатории #")]
    [ReadOnly(true)]
    [Source(typeof(LaboratoryAddressModel))]
    [ColumnInvisible]
    [PropertyInvisible]
    public int LaboratoryAddressId
    {
        get => laboratoryAddressId;
        set
        {
            if (laboratoryAddressId == value)
                return;
            laboratoryAddressId = value;
            OnPropertyChanged(nameof(LaboratoryAddressId));
        }
    }

    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryAddressId), "Name")]
    public string LaboratoryAddressName
    {
        get => laboratoryAddressName;
        set
        {
            if (string.Equals(laboratoryAddressName, value, StringComparison.Ordinal))
                return;
            laboratoryAddressName = value;
            OnPropertyChanged(nameof(LaboratoryAddressName));
        }
    }

    /// <summary>
    /// Follows the same id and name pairing as GaugeId, with MaintenanceKindName as its RefSource
    /// partner.
    /// </summary>
    [Display(Name = "Вид ТО #")]
    [Required]
    [Source(typeof(MaintenanceKindModel))]
    [ColumnInvisible]
    public int MaintenanceKindId
    {
        get => maintenanceKindId;
        set
        {
            if (maintenanceKindId == value)
                return;
            maintenanceKindId = value;
            OnPropertyChanged(nameof(MaintenanceKindId));
        }
    }

    [Display(Name = "Вид ТО")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(MaintenanceKindId), "Name")]
    public string MaintenanceKindName
    {
        get => maintenanceKindName;
        set
        {
            if (string.Equals(maintenanceKindName, value, StringComparison.Ordinal))
                return;
            maintenanceKindName = value;
            OnPropertyChanged(nameof(MaintenanceKindName));
        }
    }

    [Display(Name = "Следующее ТО, своя дата")]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? NextDate
    {
        get => nextDate;
        set
        {
            // With nullable dates, null against null counts as equal, so clearing an already empty
            // date raises nothing.
            if (Equals(nextDate, value))
                return;
            nextDate = value;
            OnPropertyChanged(nameof(NextDate));
        }
    }

    /// <summary>
    /// Database-computed and read-only, unlike NextDate, which has no ReadOnly mark; both may be
    /// null.
    /// </summary>
    [Display(Name = "Следующее обслуживание")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public DateTime? NextDatePlan
    {
        get => nextDatePlan;
        set
        {
            if (Equals(nextDatePlan, value))
                return;
            nextDatePlan = value;
            OnPropertyChanged(nameof(NextDatePlan));
        }
    }

    /// <summary>
    /// StringLength limits the text to 300 characters only when validation runs; the setter stores
    /// longer text unchecked.
    /// </summary>
    [Display(Name = "Кто выполнил")]
    [StringLength(300)]
    public string Executor
    {
        get => executor;
        set
        {
            if (string.Equals(executor, value, StringComparison.Ordinal))
                return;
            executor = value;
            OnPropertyChanged(nameof(Executor));
        }
    }

    /// <summary>
    /// UseMemo with no argument leaves its Lines count at 0.
    /// </summary>
    [Display(Name = "Примечание")]
    [UseMemo]
    public string Note
    {
        get => note;
        set
        {
            if (string.Equals(note, value, StringComparison.Ordinal))
                return;
            note = value;
            OnPropertyChanged(nameof(Note));
        }
    }
}
