/*
 * Maps the users_laboratories table, linking one user to one laboratory by id. Each id is paired
 * with a database-computed display name that a RefSource attribute ties back to it. Every setter
 * stores the new value and raises the base change notification only when the value differs from
 * the current one.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels;

[Table("users_laboratories")]
[Display(Name = "Доступ к лабораториям")]
[MenuPath("SettingsMenu|Доступ", 999, false, null, MenuFormType.List, new int[] { 3, 9 }, null, Order = 2)]
[UseView]
public class UserLaboratoryModel : BaseModel
{
    // UserId has no [Required], unlike LaboratoryId. Both are plain ints, so an unset id reads 0.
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
            // Returning early on an equal id means reassigning the same laboratory raises no
            // change event.
            if (flaboratoryid == value)
                return;

            flaboratoryid = value;
            OnPropertyChanged();
        }
    }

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
            // Ordinal, case-sensitive comparison, under which two nulls compare equal and raise
            // nothing.
            if (String.Equals(flaboratoryname, value, StringComparison.Ordinal))
                return;

            flaboratoryname = value;
            OnPropertyChanged();
        }
    }
}
