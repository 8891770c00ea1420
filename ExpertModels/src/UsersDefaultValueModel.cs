/*
 * Links a user to a default laboratory address, stored in the users_default_values table, with
 * each foreign key next to a read-only name that the database computes. Every setter returns early
 * when the new value equals the stored one, so only a real change reaches OnPropertyChanged with
 * the matching Changed member.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.HTML_CS;
using ExpertModels.Laboratory;

namespace ExpertModels;

/// <summary>
/// Значения по умолчанию
/// </summary>
[Table("users_default_values")]
[Display(Name = "Значения по умолчанию")]
[MenuPath("SettingsMenu", 999, false, null, MenuFormType.Record)]
[UseView]
public class UsersDefaultValueModel : BaseModel
{
    /// <summary>
    /// Holds a UserModel Id, and Source gives UserModel.Name as its display text. An Int32 can't be
    /// null, so an unset 0 still passes Required.
    /// </summary>
    [Display(Name = "Пользователь #")]
    [DefaultValueName(nameof(UserId))]
    [Source(typeof(UserModel), nameof(UserModel.Id), nameof(UserModel.Name))]
    [ColumnInvisible]
    [PropertyInvisible]
    [Required]
    public Int32 UserId
    {
        get => _userId;
        set
        {
            if (_userId == value)
            {
                return;
            }

            _userId = value;
            OnPropertyChanged(Changed.UserId);
        }
    }
    private Int32 _userId;

    [Display(Name = "Пользователь")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public String? UserName
    {
        get => _userName;
        set
        {
            if (String.Equals(_userName, value, StringComparison.Ordinal))
            {
                return;
            }

            _userName = value;
            OnPropertyChanged(Changed.UserName);
        }
    }
    private String? _userName;

    /// <summary>
    /// This is nullable and not Required, so the address may be left empty. Setting null on a null
    /// value returns early because two nulls compare equal.
    /// </summary>
    [Display(Name = "Адрес лаборатории #")]
    [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
    [ColumnInvisible]
    public Int32? LaboratoryAddressId
    {
        get => _laboratoryAddressId;
        set
        {
            if (_laboratoryAddressId == value)
            {
                return;
            }

            _laboratoryAddressId = value;
            OnPropertyChanged(Changed.LaboratoryAddressId);
        }
    }
    private Int32? _laboratoryAddressId;

    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public String? LaboratoryAddressName
    {
        get => _laboratoryAddressName;
        set
        {
            // Ordinal comparison is case-sensitive, so changing only the letter case still counts
            // as a change and notifies.
            if (String.Equals(_laboratoryAddressName, value, StringComparison.Ordinal))
            {
                return;
            }

            _laboratoryAddressName = value;
            OnPropertyChanged(Changed.LaboratoryAddressName);
        }
    }
    private String? _laboratoryAddressName;
}
