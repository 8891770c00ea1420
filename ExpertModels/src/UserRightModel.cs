/*
 * Maps the users_rights table, assigning a UserType value to a user by id. The user's name is a
 * database-computed value linked to UserId through RefSource. Each setter stores the value and
 * notifies only on a real change.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels;

[Table("users_rights")]
[Display(Name = "Права пользователей")]
[MenuPath("SettingsMenu|Доступ", 999, false, null, MenuFormType.List, new int[] { 3, 9 }, null, Order = 1)]
[UseView]
public class UserRightModel : BaseModel
{
    private int fuserid;

    [ColumnInvisible(true)]
    [Display(Name = "Пользователь #")]
    [Source(typeof(UserModel), "Id", "Name")]
    public int UserId
    {
        get => fuserid;

        set
        {
            if (fuserid == value)
                return;

            fuserid = value;
            OnPropertyChanged();
        }
    }

    private string? fusername;

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [Display(Name = "Пользователь")]
    [PropertyInvisible(true)]
    [ReadOnly(true)]
    [RefSource(nameof(UserId), "Name")]
    public string? UserName
    {
        get => fusername;

        set
        {
            if (String.Equals(fusername, value, StringComparison.Ordinal))
                return;

            fusername = value;
            OnPropertyChanged();
        }
    }

    // Non-nullable enum, so an unset instance holds the value 0, which [Required] accepts.
    // [EnumDataType] rejects numbers that are not defined members of UserType.
    private UserType fusertype;

    [Display(Name = "Роль")]
    [Required]
    [EnumDataType(typeof(UserType))]
    public UserType UserType
    {
        get => fusertype;

        set
        {
            if (fusertype == value)
                return;

            fusertype = value;
            OnPropertyChanged();
        }
    }
}
