/*
 * Maps the users_alerts_read table with one required alert id, whose setter notifies only when the
 * id changes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels;

[Table("users_alerts_read")]
public class UsersAlertsReadModel : BaseModel
{
    private int falertid;

    [Display(Name = "Уведомление #")]
    [Required]
    public int AlertId
    {
        get => falertid;

        set
        {
            if (falertid == value)
                return;

            falertid = value;
            OnPropertyChanged();
        }
    }
}
