/*
 * Maps rows of users_menu_visible, each saying whether one menu item, keyed by the MenuType
 * string, is visible for one UserType role. Setters store a value and call OnPropertyChanged only
 * when it differs from the current one, and they compare strings ordinally.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.HTML_CS;

namespace ExpertModels;

/// <summary>
/// Настройка меню
/// </summary>
[Table("users_menu_visible")]
[Display(Name = "Настройка меню")]
[MenuPath("SettingsMenu|Доступ", 999, false, null, MenuFormType.List, [9], Order = 3)]
public class UsersMenuVisibleModel : BaseModel
{
    [Display(Name = "Тип (Пункт меню)")]
    [ColumnInvisible]
    [PropertyInvisible]
    [Required]
    public String MenuType
    {
        get => _menuType;
        set
        {
            if (String.Equals(_menuType, value, StringComparison.Ordinal))
            {
                return;
            }

            _menuType = value;
            OnPropertyChanged(Changed.MenuType);
        }
    }
    /// <summary>
    /// The null! initializer satisfies the non-nullable type, and the field stays null until the
    /// setter runs.
    /// </summary>
    private String _menuType = null!;

    [Display(Name = "Пункт меню")]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [ReadOnly(true)]
    public String? MenuTypeName
    {
        get => _menuTypeName;
        set
        {
            if (String.Equals(_menuTypeName, value, StringComparison.Ordinal))
            {
                return;
            }

            _menuTypeName = value;
            OnPropertyChanged(Changed.MenuTypeName);
        }
    }
    private String? _menuTypeName;

    /// <summary>
    /// EnumDataType makes validation reject a number that is not a defined UserType member. The
    /// field starts at the enum's zero value.
    /// </summary>
    [Display(Name = "Роль")]
    [EnumDataType(typeof(UserType))]
    [Required]
    public UserType UserType
    {
        get => _userType;
        set
        {
            if (_userType == value)
            {
                return;
            }

            _userType = value;
            OnPropertyChanged(Changed.UserType);
        }
    }
    private UserType _userType;

    /// <summary>
    /// A Boolean always has a value, so false passes Required just as true does.
    /// </summary>
    [Display(Name = "Видимость")]
    [Required]
    public Boolean Visible
    {
        get => _visible;
        set
        {
            if (_visible == value)
            {
                return;
            }

            _visible = value;
            OnPropertyChanged(Changed.Visible);
        }
    }
    private Boolean _visible;
}
