/*
 * Adds a fill button to the list of per-user menu visibility records. A click calls PreFillAsync
 * on the form's CRUD service, if that service implements IUsersMenuVisibleService, and then
 * reloads the list so new rows appear. Errors are logged and shown to the user.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.Services.Interfaces;
using ExpertModels;

namespace Expert.Forms.Users;

public class UsersMenuVisibleListForm : BaseListForm<UsersMenuVisibleModel>
{
    protected BarLargeButtonItem FillBtn = null!;

    public UsersMenuVisibleListForm()
    {
    }

    public UsersMenuVisibleListForm(BaseListFormOptions<UsersMenuVisibleModel> options) : base(options)
    {
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();

        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        FillBtn = new BarLargeButtonItem(BarMng, "Заполнить")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph, Name = "FillBtn"
        };
        // In small-icons mode the button gets the 16px image with its caption on the left.
        // Otherwise it gets the 32px image with the caption underneath.
        FillBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_16x16.png")
            : DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_32x32.png");
        FillBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Left
            : BarItemCaptionAlignment.Bottom;
        FillBtn.ItemClick += FillBtnOnItemClick;

        // The button is inserted at index 5 of the base toolbar links, with true starting a new
        // group before it.
        Toolbar.LinksPersistInfo.Insert(5, new LinkPersistInfo(FillBtn, true));

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    private async void FillBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        GridVw.ShowLoadingPanel();
        try
        {
            // For any other service type nothing is filled, but the finally block still hides the
            // loading panel.
            if (Options.CrudService is not IUsersMenuVisibleService visibleService)
            {
                return;
            }

            await visibleService.PreFillAsync();
            await LoadDataAsync();
        }
        catch (Exception exception)
        {
            Program.Log.Error(exception);
            XtraMessageBox.Show(exception.Message);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }
}
