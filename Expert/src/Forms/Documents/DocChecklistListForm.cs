/*
 * Lists checklist documents newest first, ordered by Dated and then by Id, and adds a toolbar
 * button that opens the claim documents of the selected checklists. SetToolbar builds the base
 * toolbar and then inserts the button. Clicking it collects the selected and focused rows, reduces
 * them to distinct ids and passes those ids to UiExts.
 */
using DevExpress.XtraBars;
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Documents;

namespace Expert.Forms.Documents;

public class DocChecklistListForm : BaseListForm<DocChecklistModel>
{
    protected BarLargeButtonItem OpenDocClaimsBtn;

    /// <summary>
    /// Id descending breaks ties between checklists with the same Dated value, and PeriodProperty
    /// points at that same Dated field.
    /// </summary>
    public DocChecklistListForm() : base(new BaseListFormOptions<DocChecklistModel>()
    {
        CrudService = new DocChecklistsCrudService(),
        Sort = new Dictionary<string, DevExpress.Data.ColumnSortOrder>()
        {
            { "Dated", DevExpress.Data.ColumnSortOrder.Descending },
            { "Id", DevExpress.Data.ColumnSortOrder.Descending },
        },
        PeriodProperty = "Dated"
    })
    {

    }

    protected override void SetToolbar()
    {
        // The base toolbar is built first because the new button is inserted at position 9 among
        // the links the base call has already added.
        base.SetToolbar();

        // The init and update calls are paired with EndUpdate and EndInit at the end, in reverse
        // order, so the toolbar change is applied as one batch.
        BarMng.BeginInit();
        Toolbar.BeginUpdate();
        
        OpenDocClaimsBtn = new BarLargeButtonItem(BarMng, "Документы\n заявителей")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "OpenDocClaimsBtn",
            ImageOptions =
            {
                Image = (Program.LocalSettings.ShowSmallIcons ? Properties.Resources.claim_16 : Properties.Resources.claim_32)
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom,
        };
        OpenDocClaimsBtn.ItemClick += OpenDocClaimsBtnOnItemClick;
        // The true argument starts a new link group, so a separator is drawn before the button.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(OpenDocClaimsBtn, true));

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    private async void OpenDocClaimsBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        var recs = GridVw.GetSelectedFocusedRowsData<DocChecklistModel>();

        if (recs == null || recs.Count == 0)
        {
            return;
        }

        // Duplicate ids are dropped, so selected ids 5, 5, 7 become [5, 7].
        var ids = recs.Select(s => s.Id).Distinct().ToList();

        await UiExts.OpenDocClaimsFormFromDocCheckListAsync(ids);
    }
}
