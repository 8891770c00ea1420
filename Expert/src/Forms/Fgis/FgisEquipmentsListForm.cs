/*
 * Adds a bulk-operations drop-down to the equipment list toolbar with two menu items that fill
 * equipment mappings by inventory numbers or by serial numbers. Both items share one click
 * handler. It tells them apart by the item Name set at creation and asks the form's equipment
 * service to set mappings of that type. It then reports how many records were matched and reloads
 * the grid. Failures are logged and shown in a message box.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExpertModels.Fgis;

using Expert.Controls;
using Expert.Properties;
using Expert.Services;
using Expert.Services.Interfaces;

namespace Expert.Forms.Fgis;

public class FgisEquipmentsListForm : BaseListForm<FgisEquipmentModel>
{
    /// <summary>
    /// Drop-down toolbar button with no action of its own; it only opens
    /// BulkOperationsBtnPopUpMenu, which holds the two mapping items.
    /// </summary>
    protected BarLargeButtonItem BulkOperationsBtn;
    protected PopupMenu BulkOperationsBtnPopUpMenu;

    protected BarLargeButtonItem SetMappingBtn;
    protected BarLargeButtonItem SetMapping2Btn;

    /// <summary>
    /// The service is created as a FgisEquipmentsService because the click handler casts
    /// Options.CrudService back to that type to reach SetMappingAsync.
    /// </summary>
    public FgisEquipmentsListForm() : base(new BaseListFormOptions<FgisEquipmentModel>
    {
        CrudService = new FgisEquipmentsService(),
    })
    {
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();
        // The base toolbar is built first, then the new items are added inside one
        // BeginInit/EndInit and BeginUpdate/EndUpdate pair so the changes are applied together.
        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        BulkOperationsBtn = new BarLargeButtonItem(BarMng, "Операции")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "BulkOperationsBtn"
        };
        BulkOperationsBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? Resources.batch_processing_16 : Resources.batch_processing_32;
        BulkOperationsBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        BulkOperationsBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        BulkOperationsBtn.ButtonStyle = BarButtonStyle.DropDown;
        BulkOperationsBtn.ActAsDropDown = true;
        BulkOperationsBtnPopUpMenu = new PopupMenu(BarMng) { Name = "BulkOperationsBtnPopUpMenu" };
        BulkOperationsBtn.DropDownControl = BulkOperationsBtnPopUpMenu;
        // Only the drop-down button goes on the toolbar, at index 9 of its link list; the mapping
        // items are reached through the popup menu.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(BulkOperationsBtn, true));

        SetMappingBtn = new BarLargeButtonItem(BarMng, "Заполнить по инв.номерам")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SetMappingBtn"
        };
        SetMappingBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_32x32.png");
        SetMappingBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        SetMappingBtn.ItemClick += SetMappingBtnOnItemClick;
        BulkOperationsBtnPopUpMenu.AddItem(SetMappingBtn);

        SetMapping2Btn = new BarLargeButtonItem(BarMng, "Заполнить по завод.номерам")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SetMapping2Btn"
        };
        SetMapping2Btn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_32x32.png");
        SetMapping2Btn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        // Same handler as SetMappingBtn; the Name "SetMapping2Btn" must match the switch case in
        // the handler, or a click raises ArgumentException.
        SetMapping2Btn.ItemClick += SetMappingBtnOnItemClick;
        BulkOperationsBtnPopUpMenu.AddItem(SetMapping2Btn);

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    /// <summary>
    /// The event signature requires async void, so every failure is caught here. The finally hides
    /// the loading panel on every path, including when the switch throws before the panel was
    /// shown.
    /// </summary>
    private async void SetMappingBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        try
        {
            string byStr;
            FgisEquipmentMappingType type;
            switch (e.Item.Name)
            {
                case "SetMappingBtn":
                    type = FgisEquipmentMappingType.ИнвНомер;
                    byStr = "инвентарным";
                    break;
                case "SetMapping2Btn":
                    type = FgisEquipmentMappingType.ЗавНомер;
                    byStr = "заводским";
                    break;
                default:
                    throw new ArgumentException("Неизвестный тип заполнения " + e.Item.Name);
            }

            GridVw.ShowLoadingPanel();

            if (Options.CrudService is not FgisEquipmentsService crud)
            {
                throw new Exception("Не удалось получить crud");
            }

            // Returns the number of records that received a mapping; for example, 12 produces the
            // message for 12 records by the chosen number kind.
            var count = await crud.SetMappingAsync(type);

            XtraMessageBox.Show($"Установлено соответствие для {count} записей по {byStr} номерам", "Заполнение", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Reloads after the message so the grid shows the new mappings, passing the currently
            // focused row handle.
            await LoadDataAsync(GridVw.FocusedRowHandle);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка заполнения", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }
}
