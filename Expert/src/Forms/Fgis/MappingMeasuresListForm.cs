/*
 * Lists mapping measures and adds an Operations drop-down to the toolbar whose popup menu holds
 * one bulk action: setting the start date of the selected records. SetToolbar builds the base
 * toolbar first, then inserts the drop-down at position 9 and adds the action to its menu. The
 * action prompts for a date, defaulting to today's date passed through Trunc. It then calls the
 * service once per distinct selected row, in sequence. A row's StartDate is changed only when the
 * service returns true. A failure on one row is logged and shown, and the loop continues.
 */
using DevExpress.Images;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.Properties;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Fgis.Mapping;
using System.Drawing;
using System.Windows.Forms;
using Expert.Services.Interfaces;


namespace Expert.Forms.Fgis;

public class MappingMeasuresListForm : BaseListForm<MappingMeasureModel>
{
    /// <summary>
    /// These fields are assigned in SetToolbar and stay null until it runs.
    /// </summary>
    protected BarLargeButtonItem BulkOperationsBtn;
    protected PopupMenu BulkOperationsBtnPopUpMenu;
    protected BarLargeButtonItem SetStartDatesBtn;

    public MappingMeasuresListForm() : base(new BaseListFormOptions<MappingMeasureModel>()
    {
        CrudService = new MappingMeasuresService()
    })
    {
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();

        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        // кнопка "Операции"
        BulkOperationsBtn = new BarLargeButtonItem(BarMng, "Операции")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "BulkOperationsBtn",
            ImageOptions =
            {
                Image = (Program.LocalSettings.ShowSmallIcons ? Resources.batch_processing_16 : Resources.batch_processing_32)
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom,
            ButtonStyle = BarButtonStyle.DropDown,
            ActAsDropDown = true,
        };
        // The button has a drop-down style and acts as a drop-down, so clicking it opens this
        // menu. No ItemClick handler is attached to the button.
        BulkOperationsBtnPopUpMenu = new PopupMenu(BarMng)
        {
            Name = "BulkOperationsBtnPopUpMenu"
        };
        BulkOperationsBtn.DropDownControl = BulkOperationsBtnPopUpMenu;
        // The button lands at position 9 among the base links, with a separator before it.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(BulkOperationsBtn, true));

        // кнопка "Изменить дату начала действия"
        SetStartDatesBtn = new BarLargeButtonItem(BarMng, "Изменить дату начала действия")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SetStartDatesBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? 
                        ImageResourceCache.Default.GetImage("images/scheduling/calendar_16x16.png") : 
                        ImageResourceCache.Default.GetImage("images/scheduling/calendar_32x32.png")
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom,
        };
        // This button is not placed on the toolbar itself and is reachable only through the
        // Operations popup menu.
        SetStartDatesBtn.ItemClick += SetStartDatesBtnOnItemClick;
        BulkOperationsBtnPopUpMenu.AddItem(SetStartDatesBtn);

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    private async void SetStartDatesBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        var recs = GridVw.GetSelectedFocusedRowsData<MappingMeasureModel>();
        if (recs == null || recs.Count == 0)
        {
            return;
        }

        // Distinct uses the model type's equality to drop rows listed twice.
        recs = recs.Distinct().ToList();
        if (!recs.Any())
        {
            return;
        }

        // запрашиваем дату
        var args = new XtraInputBoxArgs()
        {
            Caption = "Задать дату", 
            Prompt = "Дата",
            DefaultButtonIndex = 0,
            Editor = new DateEdit(),
            DefaultResponse = DateTime.Now.Trunc()
        };
        var result = XtraInputBox.Show(args);
        // A null result, as on cancel, stops before any service call.
        if (result == null)
        {
            return;
        }

        // SetStartDateAsync exists only on the concrete service type. Any other service type
        // throws here, before the loading panel is shown and before any row is touched.
        if (Options.CrudService is not MappingMeasuresService crud)
        {
            throw new Exception("Не удалось преобразовать crud");
        }
        try
        {
            // The try/finally spans the whole loop, so the panel is hidden even if the cast or the
            // loop throws.
            GridVw.ShowLoadingPanel();

            // The date is unboxed from the DateEdit result, and a non-DateTime value would throw
            // inside the try.
            var dated = (DateTime)result;
            foreach (var row in recs)
            {
                try
                {
                    // A false return skips the row and leaves its StartDate as it was. For
                    // example, with three rows where the second returns false, only the first and
                    // third get the new date.
                    if (!await crud.SetStartDateAsync(row.Id, dated))
                    {
                        continue;
                    }
                    // The in-memory row is updated only after the service confirms the change.
                    row.StartDate = dated;
                }
                catch (Exception ex)
                {
                    // An error on one row does not undo earlier rows. The message is prefixed with
                    // the record id, and the loop moves on to the next row.
                    Program.Log.Error(ex);
                    XtraMessageBox.Show($"#{row.Id}: {ex.Message}", "Ошибка изменения даты начала действия", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }
}
