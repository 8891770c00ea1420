/*
 * Edits the current user's default values as a single record. Before loading, it looks for a
 * stored row whose UserId matches the current user. If one exists, the form loads that row instead
 * of starting a blank one. Deletion is disabled and hidden on the toolbar.
 */
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels;

namespace Expert.Forms.Users;

public class UsersDefaultValuesRecordForm : BaseRecordForm<UsersDefaultValueModel>
{
    public UsersDefaultValuesRecordForm(BaseRecordFormOptions? parameters = null) : base(new UsersDefaultValuesService(), parameters)
    {
    }

    public UsersDefaultValuesRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(
        new UsersDefaultValuesService(), id, parameters)
    {
    }

    public UsersDefaultValuesRecordForm(UsersDefaultValueModel record, BaseRecordFormOptions? parameters = null) : base(
        new UsersDefaultValuesService(), record, parameters)
    {
    }


    protected override async Task BeforeFormOnLoadAsync()
    {
        var userSettings =
            (await Crud.GetListAsync("UserId = @Id", Program.CurrentUser)).FirstOrDefault();

        // Record.Id and ShallLoadRecord are set before the base BeforeFormOnLoadAsync runs. With
        // no match, nothing changes and the form keeps its initial record.
        if (userSettings != null)
        {
            Record.Id = userSettings.Id;
            ShallLoadRecord = true;
        }

        await base.BeforeFormOnLoadAsync();
    }

    protected override void SetTitle()
    {
        var title = typeof(UsersDefaultValueModel).GetBusinessName();
        Text = $"{title}";
    }


    protected override void SetToolbar()
    {
        base.SetToolbar();
        DeleteBtn.Enabled = false;
        DeleteBtn.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
    }
}
