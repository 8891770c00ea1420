/*
 * Adds a Name string to BaseModel and serves as the base of ApprovedUserBiModel; its setter relies
 * on BaseModel's OnPropertyChanged.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Bi;

public class IdNameBiModel : BaseModel
{
    #region Name
    private string _name;

    [Display(Name = "Наименование")]
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            // Case-sensitive ordinal comparison: renaming "a" to "A" notifies, while reassigning
            // identical text does not.
            if (string.Equals(_name, value, StringComparison.Ordinal))
            {
                return;
            }

            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }
    #endregion
}
