/*
 * Extends IdNameBiModel with a position and a list of roles, reusing the inherited
 * OnPropertyChanged so Name, Position and Roles all notify through one event.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Bi;

public class ApprovedUserBiModel : IdNameBiModel
{
    #region Position
    private IdNameBiModel _position;

    [Display(Name = "Должность")]

    public IdNameBiModel Position
    {
        get
        {
            return _position;
        }
        set
        {
            if (Equals(_position, value))
            {
                return;
            }

            _position = value;
            OnPropertyChanged(nameof(Position));
        }
    }
    #endregion

    #region Role
    private List<IdNameBiModel> _role;

    [Display(Name = "Роли")]

    public List<IdNameBiModel> Roles
    {
        get
        {
            return _role;
        }
        set
        {
            // List<T> does not override Equals, so this is a reference check: assigning another
            // list with the same items notifies, while adding or removing items in the current
            // list raises nothing.
            if (Equals(_role, value))
            {
                return;
            }

            _role = value;
            OnPropertyChanged(nameof(Roles));
        }
    }
    #endregion
}
