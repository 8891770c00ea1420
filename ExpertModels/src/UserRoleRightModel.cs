/*
 * Maps the users_roles_rights table. Each row gives a UserType four boolean permission flags for
 * an object type identified by a string, plus a database-computed name for that type. Setters
 * store the value and notify only on an actual change. Unlike the other user models shown, this
 * class carries no UseView attribute.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels;

[Table("users_roles_rights")]
[Display(Name = "Настройка ролей пользователей")]
[MenuPath("SettingsMenu|Доступ", 999, false, null, MenuFormType.List, new int[] { 3, 9 }, null, Order = 2)]
public class UserRoleRightModel : BaseModel
{
    private UserType fusertype;

    [Display(Name = "Роль")]
    [Required]
    [EnumDataType(typeof(UserType))]
    public UserType UserType
    {
        get => fusertype;

        set
        {
            // The enum is compared with ==, so reassigning the same role raises nothing.
            if (fusertype == value)
                return;

            fusertype = value;
            OnPropertyChanged();
        }
    }


    // Stored as a string. Nothing in this class converts it to the System.Type keys used by
    // UserModel.Rights.
    private string? fobjecttype;

    [ColumnInvisible(true)]
    [Display(Name = "Тип объекта")]
    [PropertyInvisible(true)]
    [Required]
    public string? ObjectType
    {
        get => fobjecttype;

        set
        {
            if (string.Equals(fobjecttype, value, StringComparison.Ordinal))
                return;

            fobjecttype = value;
            OnPropertyChanged();
        }
    }

    // Database-computed and read-only. It has no RefSource link, so nothing here ties it to
    // ObjectType.
    private string? fobjecttypename;

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [Display(Name = "Наименование объекта")]
    [ReadOnly(true)]
    public string? ObjectTypeName
    {
        get => fobjecttypename;

        set
        {
            if (string.Equals(fobjecttypename, value, StringComparison.Ordinal))
                return;

            fobjecttypename = value;
            OnPropertyChanged();
        }
    }

    // Each permission flag is a non-nullable bool, so [Required] never fails and an unset flag
    // reads false.
    private bool fhasread;

    [Display(Name = "Чтение")]
    [Required]
    public bool HasRead
    {
        get => fhasread;

        set
        {
            if (fhasread == value)
                return;

            fhasread = value;
            OnPropertyChanged();
        }
    }

    private bool fhaswrite;

    [Display(Name = "Запись")]
    [Required]
    public bool HasWrite
    {
        get => fhaswrite;

        set
        {
            if (fhaswrite == value)
                return;

            fhaswrite = value;
            OnPropertyChanged();
        }
    }

    private bool fhasdelete;

    [Display(Name = "Удаление")]
    [Required]
    public bool HasDelete
    {
        get => fhasdelete;

        set
        {
            if (fhasdelete == value)
                return;

            fhasdelete = value;
            OnPropertyChanged();
        }
    }

    private bool fhasdoc;

    [Display(Name = "Проведение/откат")]
    [Required]
    public bool HasDoc
    {
        get => fhasdoc;

        set
        {
            if (fhasdoc == value)
                return;

            fhasdoc = value;
            OnPropertyChanged();
        }
    }
}
