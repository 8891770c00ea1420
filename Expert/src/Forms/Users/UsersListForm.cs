/*
 * Shows the user list with deletion hidden and adds Block and Unblock buttons to the toolbar. Both
 * buttons call LockUnlockAsync with the target state. LockUnlockAsync asks for confirmation, then
 * calls UsersCrudService once per selected user and updates each row's Locked flag in memory when
 * the call reports success. While the calls run, the grid and the edit, block and unblock buttons
 * are disabled, and they are re-enabled afterwards.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Expert.Controls;
using ExpertModels;
using Expert.Properties;
using Expert.Services;
using Expert.Utils;
using Microsoft.Data.SqlClient;
using System.Windows.Forms;

namespace Expert.Forms.Users;

public class UsersListForm : BaseListForm<UserModel>
{
    /// <summary>
    /// A single static options object is shared by every instance. It supplies the CRUD service and
    /// turns copying off.
    /// </summary>
    protected static BaseListFormOptions<UserModel> Opts = new()
    {
        CrudService = new UsersCrudService(), AllowCopy = false
    };

    public UsersListForm(BaseListFormOptions<UserModel> options) : base(Opts)
    {
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();

        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        DeleteBtn.Enabled = false;
        DeleteBtn.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

        BlockBtn = new BarLargeButtonItem(BarMng, "Заблокировать")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph, Name = "blockBtn"
        };
        BlockBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? Resources.lock_16
            : Resources.lock_32;
        BlockBtn.CaptionAlignment =
            Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Left : BarItemCaptionAlignment.Bottom;
        BlockBtn.ItemClick += BlockBtnOnItemClick;
        // Block goes in at index 3 of the toolbar links and starts a new group. Unblock follows at
        // index 4 in the same group.
        Toolbar.LinksPersistInfo.Insert(3, new LinkPersistInfo(BlockBtn, true));
        UnBlockBtn = new BarLargeButtonItem(BarMng, "Разблокировать")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph, Name = "unBlockBtn"
        };
        UnBlockBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? Resources.unlock_16
            : Resources.unlock_32;
        UnBlockBtn.CaptionAlignment =
            Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Left : BarItemCaptionAlignment.Bottom;
        UnBlockBtn.ItemClick += UnBlockBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(4, new LinkPersistInfo(UnBlockBtn));

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    private async void UnBlockBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        await LockUnlockAsync(false);
    }

    private async void BlockBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        await LockUnlockAsync(true);
    }

    private async Task LockUnlockAsync(bool locked)
    {
        var users = GridVw.GetSelectedFocusedRowsData<UserModel>();

        if (users == null || users.Count == 0)
        {
            return;
        }

        // Distinct drops repeated entries, so no user is processed twice and the count below
        // reflects unique users.
        users = users.Distinct().ToList();

        var msg = locked switch
        {
            true  => "Заблокировать",
            false => "Разблокировать",
        } + " выделенных пользователей?";

        // When exactly one user is selected, the question uses the singular wording instead.
        if (users.Count == 1)
        {
            msg = locked switch
            {
                true  => "Заблокировать",
                false => "Разблокировать",
            } + " пользователя?";
        }

        if (XtraMessageBox.Show(msg, "Блокировка", MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
            DialogResult.Yes)
        {
            return;
        }

        GridVw.ShowLoadingPanel();

        GridCtrl.Enabled = false;
        EditBtn.Enabled = false;
        BlockBtn.Enabled = false;
        UnBlockBtn.Enabled = false;

        try
        {
            foreach (var user in users)
            {
                // Users are processed one at a time. The local Locked flag changes only when the
                // service returns true, so the grid shows only confirmed changes.
                if (await ((UsersCrudService)Options.CrudService).LockUnlockAsync(user.Id, locked))
                {
                    user.Locked = locked;
                }
            }
        }
        catch (SqlException e)
        {
            Program.Log.Error(e);
            XtraMessageBox.Show(e.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            EditBtn.Enabled = true;
            BlockBtn.Enabled = true;
            UnBlockBtn.Enabled = true;
            GridCtrl.Enabled = true;
            GridVw.HideLoadingPanel();
        }
    }

    protected BarLargeButtonItem BlockBtn = null!;
    protected BarLargeButtonItem UnBlockBtn = null!;
}
