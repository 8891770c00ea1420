/*
 * Models one row of data prepared for upload to FGIS; the class names the fgis_draft_protocols_vw
 * view in its UseView attribute. Every property is read-only and marked as database-computed. The
 * record therefore gathers claim, laboratory, consumer and protocol-identifier values for display
 * rather than editing. The Policy attribute refers to LaboratoryId through nameof. The class also
 * implements ICreatedIndexModel and carries a nullable CreatedIndex. As in the other FGIS models,
 * each setter assigns and calls OnPropertyChanged only when the value changes.
 */
using ExpertModels.Interfaces;

namespace ExpertModels.Fgis;

/// <summary>
/// Данные для выгрузки протоколов
/// </summary>
[Display(Name = "Данные для выгрузки во ФГИС")]
[UseView("fgis_draft_protocols_vw")]
[Policy(nameof(LaboratoryId), "LaboratoryPolicy")]
public class FgisDraftProtocolModel : BaseModel, ICreatedIndexModel
{
    /// <summary>
    /// LaboratoryId is the property the Policy attribute names through nameof, so removing or
    /// renaming it without updating that attribute fails to compile.
    /// </summary>
    int laboratoryId;

    [Display(Name = "Лаборатория #")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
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

    string? laboratoryName;

    [Display(Name = "Лаборатория")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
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

    string? laboratoryAddressName;

    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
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

    string? configName;


    [Display(Name = "Исполнение")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ConfigName
    {
        get => configName;
        set
        {
            if (string.Equals(configName, value, StringComparison.Ordinal)) return;
            configName = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Non-nullable, unlike most values here, so it reads as 0 until a value is loaded.
    /// </summary>
    int claimNo;

    [Display(Name = "Номер")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public int ClaimNo
    {
        get => claimNo;
        set
        {
            if (claimNo == value) return;
            claimNo = value;
            OnPropertyChanged();
        }
    }

    DateTime claimDated;

    [Display(Name = "Дата")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public DateTime ClaimDated
    {
        get => claimDated;
        set
        {
            // DateTime equality compares ticks only, so a value with the same ticks but a
            // different Kind returns early and the stored Kind is kept.
            if (claimDated == value) return;
            claimDated = value;
            OnPropertyChanged();
        }
    }

    string? laboratoryRegNumber;

    [Display(Name = "Рег.номер лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? LaboratoryRegNumber
    {
        get => laboratoryRegNumber;
        set
        {
            if (string.Equals(laboratoryRegNumber, value, StringComparison.Ordinal)) return;
            laboratoryRegNumber = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Nullable FgisConsumerBiType; the == check on the nullable treats null to null as no change
    /// and null to any value as a change.
    /// </summary>
    FgisConsumerBiType? consumerType;

    [Display(Name = "Тип заказчика")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public FgisConsumerBiType? ConsumerType
    {
        get => consumerType;
        set
        {
            if (consumerType == value) return;
            consumerType = value;
            OnPropertyChanged();
        }
    }

    string? consumerName;

    [Display(Name = "Заказчик")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ConsumerName
    {
        get => consumerName;
        set
        {
            if (string.Equals(consumerName, value, StringComparison.Ordinal)) return;
            consumerName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Kept as a string, so leading zeros survive, and the check is ordinal text equality rather
    /// than numeric equality.
    /// </summary>
    string? consumerOgrn;

    [Display(Name = "Заказчик (ОГРН)")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ConsumerOgrn
    {
        get => consumerOgrn;
        set
        {
            if (string.Equals(consumerOgrn, value, StringComparison.Ordinal)) return;
            consumerOgrn = value;
            OnPropertyChanged();
        }
    }


    string? fullName;

    [Display(Name = "Объект")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? FullName
    {
        get => fullName;
        set
        {
            if (string.Equals(fullName, value, StringComparison.Ordinal)) return;
            fullName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// FgisProtocolsPi and FgisProtocolsTek hold the identifiers for the two protocol kinds
    /// labelled ПИ and ПТЭ. Both are plain strings compared ordinally.
    /// </summary>
    string? fgisProtocolsPi;

    [Display(Name = "ФГИС идентификаторы ПИ")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? FgisProtocolsPi
    {
        get => fgisProtocolsPi;
        set
        {
            if (string.Equals(fgisProtocolsPi, value, StringComparison.Ordinal)) return;
            fgisProtocolsPi = value;
            OnPropertyChanged();
        }
    }

    string? fgisProtocolsTek;

    [Display(Name = "ФГИС идентификаторы ПТЭ")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? FgisProtocolsTek
    {
        get => fgisProtocolsTek;
        set
        {
            if (string.Equals(fgisProtocolsTek, value, StringComparison.Ordinal)) return;
            fgisProtocolsTek = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Nullable, so null means the database supplied no index date. It is one of only three
    /// properties here with ColumnInvisible, alongside LaboratoryId and ClaimName.
    /// </summary>
    DateTime? createdIndex;

    [Display(Name = "Дата создания (индекс)")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public DateTime? CreatedIndex
    {
        get => createdIndex;
        set
        {
            if (createdIndex == value) return;
            createdIndex = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Applicant's document name; it is read-only and computed like every other value in this
    /// model.
    /// </summary>
    string? claimName;

    [Display(Name = "Документ заявителя")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ClaimName
    {
        get => claimName;
        set
        {
            if (string.Equals(claimName, value, StringComparison.Ordinal)) return;
            claimName = value;
            OnPropertyChanged();
        }
    }

}
