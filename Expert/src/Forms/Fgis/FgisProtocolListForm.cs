using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;

using Expert.Controls;
using Expert.Forms.Documents;
using Expert.Forms.Utils;
using Expert.Models;
using Expert.Properties;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;

namespace Expert.Forms.Fgis;

public class FgisProtocolListForm : BaseListForm<FgisProtocolModel>
{
    protected BarLargeButtonItem SendProtocolBtn;

    private readonly IBaseCrudService<LaboratoryModel> _labsService = UiExts.GetCrudService<LaboratoryModel>();
    private readonly DocClaimsService _claimsService = new();

    public FgisProtocolListForm() : base(new BaseListFormOptions<FgisProtocolModel>
    {
        CrudService = UiExts.GetCrudService<FgisProtocolModel>(),
        Sort = new Dictionary<string, DevExpress.Data.ColumnSortOrder> { { "Id", DevExpress.Data.ColumnSortOrder.Descending } },
        PeriodProperty = "CreatedIndex"
    })
    {
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();
        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        SendProtocolBtn = new BarLargeButtonItem(BarMng, "Отправить во ФГИС")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SendProtocolBtn"
        };
        SendProtocolBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? Resources.signed_16 : Resources.signed_32;
        SendProtocolBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        SendProtocolBtn.ItemClick += SendProtocolBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(SendProtocolBtn, true));

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    private void SendProtocolBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var rows = GridVw.GetSelectedFocusedRowsData<FgisProtocolModel>();
        if (rows is null || rows.Count == 0)
        {
            return;
        }

        // Distinct is needed because ToDictionary below throws on duplicate keys.
        var prepared = rows.Distinct().ToList();

        try
        {
            // The loading panel stays up while the modal dialog runs and is hidden in finally once
            // the dialog closes or creating it fails.
            GridVw.ShowLoadingPanel();

            var form = new ProcessForm<FgisProtocolModel>(prepared.ToDictionary(k => k, _ => ToDoActionEnum.ОтправитьВоФгис), new ProcessFormParametersModel(), false)
            {
                Text = "Отправка протоколов во ФГИС"
            };
            form.ToDoAction += ToDoAction;
            form.ShowDialog();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Checks run in order and stop at the first one that fails: already sent (warning, no API
    /// call), FgisId not positive, missing claim, missing laboratory, blank LicenseNo, unexpected
    /// action. Each throw reaches the catch, which marks the item Ошибка.
    /// </summary>
    private async Task ToDoAction(KeyValuePair<FgisProtocolModel, ToDoActionEnum> payload, ProcessFormParametersModel parameters, ProcessItemModel formResult)
    {
        formResult.Name = $"Протокол ФГИС # {payload.Key.Id}, идентификатор во ФГИС {payload.Key.FgisId}";
        formResult.Result = ProcessItemResult.Ожидание;
        formResult.ProtocolTypeName = payload.Key.Type.GetDisplayName();
        formResult.ErrorMessage = "";
        try
        {
            // A non-null SendDate counts as already sent, so the protocol is not sent again.
            if (payload.Key.SendDate != null)
            {
                formResult.Result = ProcessItemResult.Предупреждение;
                formResult.ErrorMessage += "Дата отправки проставлена. Протокол отправлен.";
                return;
            }

            if (payload.Key.FgisId <= 0)
            {
                throw new Exception($"Неверный идентификатор протокола #{payload.Key.Id}");
            }

            var claim = await _claimsService.GetAsync(payload.Key.DocClaimId);
            if (claim is null)
            {
                throw new Exception($"Не удалось найти документы заявителя #{payload.Key.DocClaimId}");
            }

            var lab = await _labsService.GetAsync(claim.LaboratoryId);
            if (lab is null)
            {
                throw new Exception($"Не удалось найти лабораторию #{claim.LaboratoryId}");
            }

            if (string.IsNullOrWhiteSpace(lab.LicenseNo))
            {
                throw new Exception($"Не указан рег.номер у лабораторию {lab.Name} #{claim.LaboratoryId}");
            }

            if (payload.Value != ToDoActionEnum.ОтправитьВоФгис)
            {
                throw new Exception($"Необработанная команда {payload.Value:G}");
            }

            formResult.Result = ProcessItemResult.Обработка;
            var res = await Program.FgisBiApi.SendProtocolAsync(lab.LicenseNo, payload.Key.FgisId);
            // A null reply is treated as a warning rather than an error, and the protocol is left
            // unsaved.
            if (res is null)
            {
                formResult.Result = ProcessItemResult.Предупреждение;
                formResult.ErrorMessage += $"Отправка во ФГИС не вернула результата";
                return;
            }

            formResult.Result = ProcessItemResult.Успешно;
            formResult.ErrorMessage += $"Отправлен протокол во ФГИС. Время: {res.SendDate:dd.MM.yyyy HH:mm:ss}";
            // SendDate is set on the model before saving. If UpdateAsync throws, the catch marks
            // the item Ошибка and puts the error before the success text.
            payload.Key.SendDate = res.SendDate;
            await Options.CrudService.UpdateAsync(payload.Key);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            // The error message goes before any text gathered so far, and leading and trailing
            // line breaks are trimmed. For example, with an empty ErrorMessage and message "X",
            // the joined "X\r\n" becomes "X".
            formResult.ErrorMessage = (ex.Message + "\r\n" + formResult.ErrorMessage).Trim('\r', '\n');
            formResult.Result = ProcessItemResult.Ошибка;
        }
    }
}
