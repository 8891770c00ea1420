/*
 * Edits a single user record and locks the Login field once the record exists: on show when its Id
 * is positive, and after every save. The field is looked up by name, so nothing is disabled if the
 * layout has no Login field.
 */
using Expert.Controls;
using Expert.Services;
using ExpertModels;
using System.Windows.Forms;

namespace Expert.Forms.Users;

public class UsersRecordForm : BaseRecordForm<UserModel>
{
    private static readonly BaseRecordFormOptions Opts = new();

    public UsersRecordForm() : base(new UsersCrudService(), Opts)
    {
    }

    public UsersRecordForm(int id) :
        base(new UsersCrudService(), id, Opts)
    {
    }

    public UsersRecordForm(UserModel record) : base(new UsersCrudService(), record, Opts)
    {
    }

    protected override void FormOnShown(object? sender, EventArgs e)
    {
        base.FormOnShown(sender, e);

        // An Id of 0 or less means the record is new, so its login can still be typed.
        if (Record.Id > 0)
        {
            var edtLogin = DataLayout.GetControlByFieldName("Login");

            if (edtLogin != null)
            {
                edtLogin.Enabled = false;
            }
        }
    }

    protected override void OnRecordSaved(RecordIdEventArgs e)
    {
        var edtLogin = DataLayout.GetControlByFieldName("Login");

        if (edtLogin != null)
        {
            edtLogin.Enabled = false;
        }

        base.OnRecordSaved(e);
    }
}
