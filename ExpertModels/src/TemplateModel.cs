/*
 * Describes a document template row in the templates table. Each persisted value sits in a private
 * field behind a property whose setter stores the value and raises the base class change
 * notification only when the value differs. LaboratoryId and LaboratoryAddressId are each paired
 * with a read-only, database-computed name property that a RefSource attribute links back to the
 * id. Configs and Categories are paired the same way with computed name properties, but nothing
 * links those pairs. The class-level Policy attribute pairs LaboratoryId with a named policy
 * string.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels;

[Table("templates")]
[Display(Name = "Шаблоны документов")]
[MenuPath("RefMenu", 999)]
[UseView]
[Policy(nameof(LaboratoryId), "LaboratoryPolicy")]
public class TemplateModel : BaseModel
{
    /// <summary>
    /// Backing field. An int reads 0 until it is set, and [Required] cannot reject 0 because a
    /// non-nullable int is never null.
    /// </summary>
    private int flaboratoryid;

    [ColumnInvisible(true)]
    [DefaultValueName(nameof(LaboratoryId))]
    [Display(Name = "Лаборатория #")]
    [Required]
    [Source(typeof(LaboratoryModel), "Id", "Name")]
    public int LaboratoryId
    {
        get => flaboratoryid;

        set
        {
            // Returning early on an equal id means assigning the same laboratory again produces no
            // change event.
            if (flaboratoryid == value)
                return;

            flaboratoryid = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Filled as a database-computed value. The RefSource attribute names LaboratoryId and its Name
    /// column as its origin.
    /// </summary>
    private string? flaboratoryname;

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [Display(Name = "Лаборатория")]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    [RefSource(nameof(LaboratoryId), "Name")]
    public string? LaboratoryName
    {
        get => flaboratoryname;

        set
        {
            // Ordinal comparison is case-sensitive: replacing "Lab" with "LAB" notifies, while
            // replacing null with null returns early.
            if (String.Equals(flaboratoryname, value, StringComparison.Ordinal))
                return;

            flaboratoryname = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Nullable and without [Required], so validation accepts a template with no address.
    /// </summary>
    private int? flaboratoryaddressid;

    [ColumnInvisible(true)]
    [DefaultValueName(nameof(LaboratoryAddressId))]
    [Display(Name = "Адрес лаборатории #")]
    [Source(typeof(LaboratoryAddressModel), "Id", "Name")]
    public int? LaboratoryAddressId
    {
        get => flaboratoryaddressid;

        set
        {
            // Uses lifted == on int?: null against 5 is unequal and notifies, while 5 against 5 or
            // null against null returns early.
            if (flaboratoryaddressid == value)
                return;

            flaboratoryaddressid = value;
            OnPropertyChanged();
        }
    }

    private string? flaboratoryaddressname;

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [Display(Name = "Адрес лаборатории")]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    [RefSource(nameof(LaboratoryAddressId), "Name")]
    public string? LaboratoryAddressName
    {
        get => flaboratoryaddressname;

        set
        {
            if (String.Equals(flaboratoryaddressname, value, StringComparison.Ordinal))
                return;

            flaboratoryaddressname = value;
            OnPropertyChanged();
        }
    }

    private string? fname;

    /// <summary>
    /// Validation rejects null, and by default an empty or whitespace-only string, and it allows at
    /// most 300 characters.
    /// </summary>
    [Display(Name = "Наименование")]
    [Required]
    [StringLength(300)]
    public string? Name
    {
        get => fname;

        set
        {
            if (String.Equals(fname, value, StringComparison.Ordinal))
                return;

            fname = value;
            OnPropertyChanged();
        }
    }

    private ClaimType? fclaimtype;

    [Display(Name = "Тип заявки")]
    public ClaimType? ClaimType
    {
        get => fclaimtype;

        set
        {
            if (fclaimtype == value)
                return;

            fclaimtype = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Stored and compared as a raw string with no parsing. ConfigsName is read from the database
    /// next to it and is never derived from it in this class.
    /// </summary>
    private string? fconfigs;

    [ColumnInvisible(true)]
    [Display(Name = "Типы исполнения #")]
    public string? Configs
    {
        get => fconfigs;

        set
        {
            if (String.Equals(fconfigs, value, StringComparison.Ordinal))
                return;

            fconfigs = value;
            OnPropertyChanged();
        }
    }

    private string? fconfigsname;

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [Display(Name = "Типы исполнения")]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    public string? ConfigsName
    {
        get => fconfigsname;

        set
        {
            if (String.Equals(fconfigsname, value, StringComparison.Ordinal))
                return;

            fconfigsname = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Handled like Configs: a raw string whose display counterpart CategoriesName is
    /// database-computed, not built here.
    /// </summary>
    private string? fcategories;

    [ColumnInvisible(true)]
    [Display(Name = "Категории ТС #")]
    public string? Categories
    {
        get => fcategories;

        set
        {
            if (String.Equals(fcategories, value, StringComparison.Ordinal))
                return;

            fcategories = value;
            OnPropertyChanged();
        }
    }

    private string? fcategoriesname;

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [Display(Name = "Категории ТС")]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    public string? CategoriesName
    {
        get => fcategoriesname;

        set
        {
            if (String.Equals(fcategoriesname, value, StringComparison.Ordinal))
                return;

            fcategoriesname = value;
            OnPropertyChanged();
        }
    }

    private TemplateType? ftemplatetype;

    [Display(Name = "Тип шаблона документа")]
    public TemplateType? TemplateType
    {
        get => ftemplatetype;

        set
        {
            if (ftemplatetype == value)
                return;

            ftemplatetype = value;
            OnPropertyChanged();
        }
    }

    private bool fisactive;

    [Display(Name = "Используется")]
    [Required]
    public bool IsActive
    {
        get => fisactive;

        set
        {
            if (fisactive == value)
                return;

            fisactive = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Initialised from the local clock when the object is constructed, so a new template starts at
    /// its creation moment unless Start is assigned. This initial value bypasses the setter and
    /// raises no notification.
    /// </summary>
    private DateTime fstart = DateTime.Now;

    [Display(Name = "Начало действия")]
    [Required]
    public DateTime Start
    {
        get => fstart;

        set
        {
            if (fstart == value)
                return;

            fstart = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Null until assigned. Clearing an existing date back to null counts as a change under lifted
    /// == and notifies.
    /// </summary>
    private DateTime? fexpired;

    [Display(Name = "Срок действия")]
    public DateTime? Expired
    {
        get => fexpired;

        set
        {
            if (fexpired == value)
                return;

            fexpired = value;
            OnPropertyChanged();
        }
    }
}
