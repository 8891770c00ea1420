/*
 * Holds one user account from the users table. It has editable columns for name, role, login and
 * alert display, a database-computed lock flag and password, and collection properties for roles,
 * menu entries, laboratory ids and per-type rights. Every setter returns early on an unchanged
 * value and otherwise raises the base change notification. Scalars compare by value or by ordinal
 * string equality. The collection properties compare by reference, so replacing a collection
 * notifies, but editing one in place does not.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels;

[Table("users")]
[Display(Name = "Пользователи")]
[MenuPath("SettingsMenu|Доступ", 999, false, null, MenuFormType.List, new int[] { 9 }, null, Order = 0)]
[UseView]
public class UserModel : BaseModel
{
    private string? fname;

    [Display(Name = "Наименование")]
    [Required]
    [StringLength(250)]
    public string? Name
    {
        get => fname;

        set
        {
            if (string.Equals(fname, value, StringComparison.Ordinal))
                return;

            fname = value;
            OnPropertyChanged();
        }
    }

    private UserType ftype;

    [Display(Name = "Роль")]
    [Required]
    [EnumDataType(typeof(UserType))]
    public UserType Type
    {
        get => ftype;

        set
        {
            if (ftype == value)
                return;

            ftype = value;
            OnPropertyChanged();
        }
    }

    private bool flocked;

    // Marked database-computed, so the database supplies the value. [Required] on a bool is always
    // met.
    [Display(Name = "Блокировка")]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public bool Locked
    {
        get => flocked;

        set
        {
            if (flocked == value)
                return;

            flocked = value;
            OnPropertyChanged();
        }
    }

    private bool fshowalerts;

    [Display(Name = "Показывать уведомления")]
    [Required]
    public bool ShowAlerts
    {
        get => fshowalerts;

        set
        {
            if (fshowalerts == value)
                return;

            fshowalerts = value;
            OnPropertyChanged();
        }
    }

    private string? flogin;

    [Display(Name = "Имя пользователя")]
    [Required]
    [StringLength(128)]
    public string? Login
    {
        get => flogin;

        set
        {
            if (string.Equals(flogin, value, StringComparison.Ordinal))
                return;

            flogin = value;
            OnPropertyChanged();
        }
    }

    private string? fpassword;

    // Length validation accepts 7 through 128 characters, so a 6-character value fails, while null
    // passes the length check. The property is also marked non-editable and database-computed.
    [DataType(DataType.Password)]
    [Display(Name = "Пароль")]
    [ColumnInvisible(true)]
    [Editable(false), StringLength(128, MinimumLength = 7)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? Password
    {
        get => fpassword;

        set
        {
            if (string.Equals(fpassword, value, StringComparison.Ordinal))
                return;

            fpassword = value;
            OnPropertyChanged();
        }
    }

    // Starts as an empty set rather than null, so membership checks need no null test. Adding the
    // same role twice leaves one entry.
    private HashSet<UserType> froles = [];

    [Browsable(false)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    public HashSet<UserType> Roles
    {
        get => froles;

        set
        {
            // For a HashSet, object.Equals is reference equality. Assigning a new set with the
            // same roles therefore still notifies, while Add on the current set does not.
            if (object.Equals(froles, value))
                return;

            froles = value;
            OnPropertyChanged();
        }
    }

    private List<UsersMenuVisibleModel> fmenus = [];

    [Browsable(false)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    public List<UsersMenuVisibleModel> Menus
    {
        get => fmenus;

        set
        {
            if (object.Equals(fmenus, value))
                return;

            fmenus = value;
            OnPropertyChanged();
        }
    }

    // A set of laboratory ids, so adding id 4 twice leaves one entry.
    private HashSet<int> flaboratories = [];

    [Browsable(false)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    public HashSet<int> Laboratories
    {
        get => flaboratories;

        set
        {
            if (object.Equals(flaboratories, value))
                return;

            flaboratories = value;
            OnPropertyChanged();
        }
    }

    // Keyed by Type, with one UserRoleRightModel per key. Assigning through the indexer under an
    // existing key replaces that entry, while Add with that key throws.
    private Dictionary<Type, UserRoleRightModel> frights = [];

    [Browsable(false)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    public Dictionary<Type, UserRoleRightModel> Rights
    {
        get => frights;

        set
        {
            if (object.Equals(frights, value))
                return;

            frights = value;
            OnPropertyChanged();
        }
    }
}
