/*
 * List of gauges whose toolbar gets two additions: a large checks button and the shared gauge card
 * buttons. The checks button takes the focused row and opens that gauge's checks in a list
 * filtered by a parameterized GaugeId condition. The card buttons receive the distinct selected
 * rows and show the grid's loading panel while they are busy.
 */
using System.Drawing;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraBars;
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using Expert.Properties;


namespace Expert.Forms.Refs;

public class GaugesListForm : BaseListForm<GaugeModel>
{

    protected BarLargeButtonItem OpenChecksBtn;

    public GaugesListForm() : base(new BaseListFormOptions<GaugeModel>
    {
        CrudService = new GaugesService()
    })
    {
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();

        // The toolbar edits are wrapped in BeginInit and BeginUpdate, and EndUpdate and EndInit
        // close them at the end of the method in reverse order.
        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        OpenChecksBtn = new BarLargeButtonItem(BarMng, "Поверки")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = nameof(OpenChecksBtn),
        };
        // Both the icon size and the caption position follow the ShowSmallIcons setting: small
        // icons use a right-hand caption, large ones a caption below.
        OpenChecksBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? Resources.checks_16 : Resources.checks_32;
        OpenChecksBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        OpenChecksBtn.ItemClick += OpenChecksBtnOnItemClick;
        // The button goes in at link position 9, and the card toolbar is attached at position 10
        // right after it.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(OpenChecksBtn, true));

        GaugeCardToolbar.Attach(BarMng, Toolbar, 10,
            () =>
            {
                var gridData = GridVw.GetSelectedFocusedRowsData<GaugeModel>();
                // Distinct drops repeated rows before they reach the card buttons, and a null
                // result stays null.
                return gridData?.Distinct().ToList();
            },
            busy =>
            {
                if (busy) GridVw.ShowLoadingPanel(); else GridVw.HideLoadingPanel();
            });

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    private void OpenChecksBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var row = GridVw.GetFocusedRowData<GaugeModel>();
        // Without a focused row the click does nothing.
        if (row == null) return;
        OpenGaugeChecksListForm(row);
    }

    public static void OpenGaugeChecksListForm(GaugeModel row)
    {
        var list =
            new GaugeCheckListForm(new BaseListFormOptions<GaugesCheckModel>()
            {
                CrudService = new GaugeChecksService(),
                Title = $"Поверки для {row.Name}"
            })
            {
                // The condition uses the @Id parameter added on the next statement instead of
                // putting the id into the text.
                QueryConditions = " GaugeId = @Id ",
            };
        list.QueryParameters.Add("Id", row.Id);
        // The form key joins the type name with the gauge id, giving for example
        // GaugeCheckListForm_gauge_42 for gauge 42, so each gauge gets its own key.
        Program.MainForm.OpenForm(list, $"{nameof(GaugeCheckListForm)}_gauge_{row.Id}");
    }
}
