/*
 * Describes one placement-and-state entry for a piece of equipment, mapped to the gauge_states
 * table, where Period marks when the entry takes effect. GaugeId and StateKindId are required
 * links to the equipment and to its state kind, while HeaderId and LaboratoryAddressId may stay
 * null. Each of these id properties has a name property beside it that is marked database-computed
 * and read-only; IsOperational is marked the same way. Each property setter follows one pattern:
 * change the backing field and call NotifyPropertyChanged only when the new value differs from the
 * stored one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
namespace ExpertModels.Laboratory;

[ExpertModels.Attributes.UseView]
[ExpertModels.Attributes.Register]
[Display(Name = "Регистр размещения и состояния оборудования")]
[MenuPath(@"MetrologyMenu|Регистры#30,false", 20, false, "Размещение и состояние", MenuFormType.List, null, null)]
[Table("gauge_states")]
public class GaugeStateModel : BaseModel
{
    /// <summary>
    /// Nullable, so an entry can exist without a document header; setting null over null counts as
    /// equal and raises no notification.
    /// </summary>
    int? _HeaderId;
    [Display(Name = "Заголовок документа #")]
    [Source(typeof(GlHeaderModel), nameof(GlHeaderModel.Id), nameof(GlHeaderModel.Name))]
    [ColumnInvisible(true)]
    [PropertyInvisible(true)]
    public int? HeaderId
    {
        get => _HeaderId;
        // The early return stops NotifyPropertyChanged from being called when the same value is
        // assigned again, so only real changes produce a notification; every setter below repeats
        // this pattern.
        set { if (_HeaderId == value) return; _HeaderId = value; NotifyPropertyChanged(); }
    }

    int _GaugeId;
    [Display(Name = "Оборудование #")]
    [Required]
    [Source(typeof(GaugeModel), nameof(GaugeModel.Id), nameof(GaugeModel.Name))]
    [ColumnInvisible(true)]
    public int GaugeId
    {
        get => _GaugeId;
        set { if (_GaugeId == value) return; _GaugeId = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Entity Framework treats Computed columns as generated by the database, so it does not write
    /// this value on insert or update; it gets the name when the entity is read.
    /// </summary>
    string _GaugeName;
    [Display(Name = "Оборудование")]
    [ReadOnly(true)]
    [RefSource(nameof(GaugeId), nameof(GaugeModel.Name))]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string GaugeName
    {
        get => _GaugeName;
        set { if (_GaugeName == value) return; _GaugeName = value; NotifyPropertyChanged(); }
    }

    DateTime _Period;
    [Display(Name = "Действует с")]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    [Required]
    public DateTime Period
    {
        // DateTime equality compares ticks only, so assigning the same instant with a different
        // DateTimeKind returns early and raises no notification.
        get => _Period;
        set { if (_Period == value) return; _Period = value; NotifyPropertyChanged(); }
    }

    int _StateKindId;
    [Display(Name = "Состояние #")]
    [Required]
    [Source(typeof(GaugeStateKindModel), nameof(GaugeStateKindModel.Id), nameof(GaugeStateKindModel.Name))]
    [ColumnInvisible(true)]
    public int StateKindId
    {
        get => _StateKindId;
        set { if (_StateKindId == value) return; _StateKindId = value; NotifyPropertyChanged(); }
    }

    string _StateKindName;
    [Display(Name = "Состояние")]
    [ReadOnly(true)]
    [RefSource(nameof(StateKindId), nameof(GaugeStateKindModel.Name))]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string StateKindName
    {
        get => _StateKindName;
        set { if (_StateKindName == value) return; _StateKindName = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Computed and read-only like the name fields, but with no source or reference attribute here,
    /// so its value comes only from what the database returns.
    /// </summary>
    bool _IsOperational;
    [Display(Name = "Допущено к применению")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public bool IsOperational
    {
        get => _IsOperational;
        set { if (_IsOperational == value) return; _IsOperational = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Optional link; a null id leaves LaboratoryAddressName without a source value.
    /// </summary>
    int? _LaboratoryAddressId;
    [Display(Name = "Адрес лаборатории #")]
    [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
    [ColumnInvisible(true)]
    public int? LaboratoryAddressId
    {
        get => _LaboratoryAddressId;
        set { if (_LaboratoryAddressId == value) return; _LaboratoryAddressId = value; NotifyPropertyChanged(); }
    }

    string _LaboratoryAddressName;
    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [RefSource(nameof(LaboratoryAddressId), nameof(LaboratoryAddressModel.Name))]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string LaboratoryAddressName
    {
        get => _LaboratoryAddressName;
        set { if (_LaboratoryAddressName == value) return; _LaboratoryAddressName = value; NotifyPropertyChanged(); }
    }

    string _InstallLocation;
    [Display(Name = "Место установки или хранения")]
    [StringLength(300)]
    public string InstallLocation
    {
        get => _InstallLocation;
        set { if (_InstallLocation == value) return; _InstallLocation = value; NotifyPropertyChanged(); }
    }

    string _Note;
    [Display(Name = "Примечание")]
    [UseMemo(0)]
    public string Note
    {
        get => _Note;
        set { if (_Note == value) return; _Note = value; NotifyPropertyChanged(); }
    }
}
