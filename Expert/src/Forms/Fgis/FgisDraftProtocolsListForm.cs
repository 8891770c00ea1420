using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.Forms.Utils;
using Expert.Models;
using Expert.Properties;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Fgis;
using ExpertModels.Fgis.Mapping;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using FgisLibV2;
using FgisLibV2.Models.Bi;
using FgisLibV2.Utils;
using Dapper;
using Microsoft.Data.SqlClient;

namespace Expert.Forms.Fgis;

/// <summary>
/// The grid rows are claims, and each row Id is used as a claim id. The toolbar actions work on the
/// selected and focused rows.
/// </summary>
public class FgisDraftProtocolsListForm : BaseListForm<FgisDraftProtocolModel>
{
    /// <summary>
    /// Added to the toolbar in SetToolbar. SendBtn and SendAndSignBtn are told apart only by their
    /// Name values.
    /// </summary>
    protected BarLargeButtonItem SyncBtn;
    protected BarLargeButtonItem SendBtn;
    protected BarLargeButtonItem SendAndSignBtn;
    protected BarLargeButtonItem OpenProtocolsBtn;

    private readonly IBaseCrudService<FgisProtocolModel> _fgisProtocolsService = UiExts.GetCrudService<FgisProtocolModel>();
    /// <summary>
    /// Maps a claim id to its computed parameter values, so a claim is evaluated only once per run.
    /// </summary>
    private readonly Dictionary<int, ParametersResultModel> _claimsParametersCache = new Dictionary<int, ParametersResultModel>();
    /// <summary>
    /// Maps a laboratory id to the FGIS norm documents mapped to that lab. It is filled by
    /// CreateProtocolBiAsync and reused for other claims of the same lab in the same run.
    /// </summary>
    private readonly Dictionary<int, List<IdNameBiModel>> _labNormDocsCache = new Dictionary<int, List<IdNameBiModel>>();
    /// <summary>
    /// Keyed by "labId_addressId_protocolTypeInt", because the research addresses depend on all
    /// three values.
    /// </summary>
    private readonly Dictionary<string, List<IdNameBiModel>> _labAddressCache = new Dictionary<string, List<IdNameBiModel>>();

    /// <summary>
    /// Copying, editing and viewing are turned off, so the grid is read-only and all work happens
    /// in the toolbar handlers. ClaimDated is passed as the period property.
    /// </summary>
    public FgisDraftProtocolsListForm() : base(new BaseListFormOptions<FgisDraftProtocolModel>
    {
        CrudService = new FgisDraftProtocolsService(),
        AllowCopy = false,
        Editable = false,
        ViewEnabled = false,
        PeriodProperty = "ClaimDated"
    })
    {

    }

    protected override void SetToolbar()
    {
        // The base toolbar must be built first, because the new links are inserted at positions 9
        // to 12 among its existing links.
        base.SetToolbar();

        // The begin/end pairs bracket all four insertions so the bar manager and toolbar apply
        // them as one update.
        BarMng.BeginInit();
        Toolbar.BeginUpdate();
        SyncBtn = new BarLargeButtonItem(BarMng, "Синхронизация")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SyncBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.logo_16 : Resources.logo_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom
        };
        SyncBtn.ItemClick += SyncBtnOnItemClick;
        // The second argument of LinkPersistInfo starts a new link group, which puts a separator
        // before the button.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(SyncBtn, true));

        SendBtn = new BarLargeButtonItem(BarMng, "Черновик")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SendBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.draft_16 : Resources.draft_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom
        };
        SendBtn.ItemClick += SendBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(10, new LinkPersistInfo(SendBtn, true));

        // Created without a group start, so it sits in the same group as the draft button just
        // before it.
        SendAndSignBtn = new BarLargeButtonItem(BarMng, "Отправить")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "SendAndSignBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.signed_16 : Resources.signed_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom
        };
        // Shares the handler with SendBtn. The handler checks the Name "SendAndSignBtn" to decide
        // whether to send after creating the draft, so renaming this item changes the behaviour.
        SendAndSignBtn.ItemClick += SendBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(11, new LinkPersistInfo(SendAndSignBtn));

        OpenProtocolsBtn = new BarLargeButtonItem(BarMng, "Открыть")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "OpenProtocolsBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.protocol_16 : Resources.protocol_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom
        };
        OpenProtocolsBtn.ItemClick += OpenProtocolsBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(12, new LinkPersistInfo(OpenProtocolsBtn, true));

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    /// <summary>
    /// This is an async void event handler, so every exception is caught here, logged and shown. An
    /// exception that escaped would not reach any caller. The finally block hides the loading panel
    /// on every path, including the early return for an empty selection.
    /// </summary>
    private async void OpenProtocolsBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        GridVw.ShowLoadingPanel();
        try
        {
            var selectedRows = GridVw.GetSelectedFocusedRowsData<FgisDraftProtocolModel>();
            if (selectedRows == null || selectedRows.Count == 0)
                return;
            // Removes repeated entries, since the selection together with the focused row can list
            // the same row twice.
            selectedRows = selectedRows.Distinct().ToList();

            var ids = selectedRows.Select(s => s.Id);
            // The selected ids are claim ids and are matched against DocClaimId, so one claim with
            // several stored protocols opens several pages.
            var protocols = await _fgisProtocolsService.GetListAsync($" {nameof(FgisProtocolModel.DocClaimId)} in ({string.Join(',', ids)})  ");
            var urls = protocols.Select(s => $"https://fgis.fsa.gov.ru/rpi/view/{s.FgisId}/requisites");
            foreach (var url in urls)
            {
                // UseShellExecute is needed so the URL opens in the default browser instead of
                // being run as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
        }
        catch (Exception exception)
        {
            Program.Log.Error(exception);
            XtraMessageBox.Show(exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// The sync dialog is modal, so the reload runs only after it closes. Passing the focused row's
    /// Id lets the list restore focus on that row; the Id is null when no row is focused.
    /// </summary>
    private async void SyncBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var frm = new FgisSyncForm();
        frm.ShowDialog();

        var row = GridVw.GetFocusedRowData<FgisDraftProtocolModel>();
        await LoadDataAsync(row?.Id);
    }

    private async void SendBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        if (e.Item is not BarLargeButtonItem btn)
            return;

        var send = btn.Name == "SendAndSignBtn";

        var selectedRows = GridVw.GetSelectedFocusedRowsData<FgisDraftProtocolModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;
        selectedRows = selectedRows.Distinct().ToList();

        var claimsService = new DocClaimsService();

        // Clears data left from an earlier run so lab mappings or parameters edited in the
        // meantime are read again.
        _claimsParametersCache.Clear();
        _labNormDocsCache.Clear();
        _labAddressCache.Clear();
        try
        {
            GridVw.ShowLoadingPanel();
            var fgisClaims = await claimsService.GetFgisDocClaimsAsync(selectedRows.Select(ss => ss.Id).ToList());

            var toRemove = new List<(int, FgisProtocolType)>();
            // Only claims that already have a protocol ask a question. Yes keeps the claim, No
            // drops it, and Cancel ends the whole run before anything is uploaded. The finally
            // block still clears the caches after Cancel.
            foreach (var claimModel in fgisClaims.Where(w => w.HasProtocol))
            {
                var d = XtraMessageBox.Show(
                    $"Существуют протоколы ФГИС '{claimModel.ProtocolType.GetDisplayName()}' по заявке '{claimModel.Name}'. Выгрузить повторно?",
                    "Дубли протоколов ФГИС",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question
                );
                if (d == DialogResult.Cancel)
                    return;

                if (d == DialogResult.No)
                {
                    toRemove.Add((claimModel.Id, claimModel.ProtocolType));
                }
            }

            if (toRemove.Count > 0)
            {
                // Matching on both Id and ProtocolType drops only the declined claim/type pair, so
                // an entry for the same claim with another protocol type stays in the list.
                fgisClaims.RemoveAll(c =>
                    c.HasProtocol && toRemove.Any(r => r.Item1 == c.Id && r.Item2 == c.ProtocolType));
            }

            var frm = new ProcessForm<FgisDocClaimModel>(
                fgisClaims.ToDictionary(k => k, _ => send ? ToDoActionEnum.ВыгрузитьИОтправитьВоФгис : ToDoActionEnum.ВыгрузитьВоФгис),
                new ProcessFormParametersModel())
            {
                Text = send ? "Отправка протоколов во ФГИС" : "Создание черновиков протоколов во ФГИС",
            };

            frm.ToDoAction += ToDoAction;

            // ShowDialog blocks until the user closes the process form. Because of this, the
            // caches cleared in finally stay filled for the whole batch.
            frm.ShowDialog();
        }
        catch (Exception exception)
        {
            Program.Log.Error(exception);
            XtraMessageBox.Show(exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
            _claimsParametersCache.Clear();
            _labNormDocsCache.Clear();
            _labAddressCache.Clear();
        }

        // Receives one claim/action pair and records progress and outcome in formResult. The steps
        // are: evaluate and check the claim's parameters, build the protocol model, get the API
        // client and request, create the draft, store the local record, optionally send, then wait
        // the claim's delay. Any exception turns the item into Ошибка without stopping other
        // items.
        async Task ToDoAction(KeyValuePair<FgisDocClaimModel, ToDoActionEnum> payload,
            ProcessFormParametersModel parameters, ProcessItemModel formResult)
        {
            Program.FgisBiApi.ClearSkippedLaboratoryRegNumbers();
            formResult.Name = payload.Key.Name;
            formResult.Result = ProcessItemResult.Обработка;
            formResult.ProtocolTypeName = payload.Key.ProtocolType.GetDisplayName();
            // Resets text from any earlier attempt so the messages below are appended to an empty
            // string.
            formResult.ErrorMessage = "";

            try
            {
                var isSend = payload.Value == ToDoActionEnum.ВыгрузитьИОтправитьВоФгис;
                // Only the two upload actions are valid. Any other value fails this item through
                // the catch block.
                if (payload.Value != ToDoActionEnum.ВыгрузитьВоФгис && payload.Value != ToDoActionEnum.ВыгрузитьИОтправитьВоФгис)
                    throw new Exception($"Необработанная команда {payload.Value:G}");

                if (!_claimsParametersCache.TryGetValue(payload.Key.Id, out var claimParameters))
                {
                    claimParameters = await new ParametersValuesService(payload.Key.Id).ExecuteAsync();    
                    _claimsParametersCache.Add(payload.Key.Id, claimParameters);
                }

                // Parameter errors stop this claim before any file or database work, and all error
                // messages are joined one per line.
                var errorParameters = claimParameters.Messages.Where(w => w.MessageType == ParameterResultMessageType.Ошибка).ToList();
                if (errorParameters.Any())
                {
                    formResult.Result = ProcessItemResult.Ошибка;
                    formResult.ErrorMessage = string.Join("\r\n", errorParameters.Select(s => s.Message));
                    return;
                }

                var infoParameters = claimParameters.Messages.Where(w => w.MessageType == ParameterResultMessageType.Сообщение).ToList();
                // Informational messages do not block the upload. The result becomes a warning,
                // and later text is appended after these messages.
                if (infoParameters.Any())
                {
                    formResult.Result = ProcessItemResult.Предупреждение;
                    formResult.ErrorMessage += string.Join("\r\n", infoParameters.Select(s => s.Message));
                }

                var protocolBi = await CreateProtocolBiAsync(payload.Key, claimParameters);
                var protocolResponse = await Program.FgisBiApi.MakeProtocolAsync(protocolBi);
                // A null response skips the claim as a warning, not an error. The log message
                // gives a missing token as the reason.
                if (protocolResponse == null)
                {
                    Program.Log.Info($"Протокол {protocolBi.ProtocolNumber} #{protocolBi.Id} пропускаем, так как нет токена");

                    formResult.Result = ProcessItemResult.Предупреждение;
                    formResult.ErrorMessage += $"Пропущен - не указан токен";
                    return;
                }

                formResult.Result = ProcessItemResult.Выгрузка;
                var protocolResult = await protocolResponse.Item1.Api.Protocols.CreateAsync(protocolResponse.Item2);
                // Without a returned id the draft cannot be recorded or sent, so this is treated
                // as a failure.
                if (protocolResult?.Id == null)
                    throw new FgisException("ФГИС не вернул идентификатор созданного протокола");
                protocolBi.Id = protocolResult.Id.Value;

                var fgisProtocol = new FgisProtocolModel
                {
                    DocClaimId = payload.Key.Id,
                    FgisId = protocolBi.Id,
                    Type = payload.Key.ProtocolType
                };
                // The local record is inserted before any send. If the send then fails, the draft
                // stays recorded with no SendDate and the item is marked Ошибка.
                fgisProtocol.Id = await _fgisProtocolsService.InsertAsync(fgisProtocol);

                formResult.Result = ProcessItemResult.Успешно;
                formResult.ErrorMessage += $"Создан черновик протокола во ФГИС #{protocolBi.Id}";

                if (isSend)
                {
                    formResult.Result = ProcessItemResult.Отправка;
                    var protocolSent = await protocolResponse.Item1.Api.Protocols.SendAsync(protocolBi.Id);
                    formResult.Result = ProcessItemResult.Успешно;
                    // When SendAsync returns null, the formatted time is empty and the local
                    // record keeps no SendDate.
                    formResult.ErrorMessage += $"Отправлен протокол во ФГИС. Время: {protocolSent?.SendDate:dd.MM.yyyy HH:mm:ss}";

                    if (protocolSent != null)
                    {
                        fgisProtocol.SendDate = protocolSent.SendDate;
                        await _fgisProtocolsService.UpdateAsync(fgisProtocol);
                    }
                }

                // SendProtocolDelay is in seconds. For example, 3 waits 3000 ms before the next
                // claim is processed; 0 or a negative value skips the wait.
                if (payload.Key.SendProtocolDelay > 0)
                    await Task.Delay(payload.Key.SendProtocolDelay * 1000);
            }
            catch (Exception exception)
            {
                Program.Log.Error(exception);
                // The exception text goes first, followed by any messages gathered earlier.
                // Trimming CR/LF removes the dangling line break when nothing was gathered, so
                // "X\r\n" becomes "X".
                formResult.ErrorMessage = $"{exception.Message}\r\n{formResult.ErrorMessage}".Trim('\r', '\n');
                formResult.Result = ProcessItemResult.Ошибка;
            }
        }
    }

    /// <summary>
    /// Checks run from cheap to costly: scan folder, single matching PDF, lab norm docs, checklist
    /// and research addresses. The collections for equipment, staff and measured values are added
    /// last. Each missing piece throws an exception whose message is shown for this claim.
    /// </summary>
    private async Task<ProtocolBiModel> CreateProtocolBiAsync(FgisDocClaimModel claim, ParametersResultModel parameters)
    {
        if (string.IsNullOrWhiteSpace(claim.PathToScanProtocols))
            throw new Exception("Не указан путь до папки с скан.протоколов");

        if (!Directory.Exists(claim.PathToScanProtocols))
            throw new Exception("Не существует или нет доступа к папке с скан.протоколов");

        // The search includes all subfolders, so a matching PDF anywhere under the folder counts.
        var scanFilenames = Directory.GetFiles(claim.PathToScanProtocols, "*.pdf", SearchOption.AllDirectories)
            .ToList();
        // The claim number is padded to five digits, for example 42 becomes "00042". Technical
        // expertise protocols are matched against "ПТЭ" file names and all other types against
        // "ПИ".
        var filenames = GetProtocolFilenames(scanFilenames, claim.No.ToString().PadLeft(5, '0'), claim.ProtocolType == FgisProtocolType.ПротоколТехническойЭкспертизы);
        if (filenames.Count == 0)
            throw new Exception("Скан.протокола не найден");

        // Exactly one file must match, and the error lists every candidate so the user can remove
        // the extras.
        if (filenames.Count > 1)
            throw new Exception($"Найдено более одного скан.протокола\r\n{string.Join("\r\n", filenames)}");

        var protocolFilename = filenames.FirstOrDefault();
        var protocolData = await File.ReadAllBytesAsync(protocolFilename);
        var protocolOnlyFilename = Path.GetFileName(protocolFilename);

        if (!_labNormDocsCache.TryGetValue(claim.LaboratoryId, out var normDocs))
        {
            normDocs = await GetLabNormDocsAsync(claim.LaboratoryId);
            _labNormDocsCache.Add(claim.LaboratoryId, normDocs);
        }

        if (normDocs.Count == 0)
            throw new Exception($"Отсутствуют нормативные документы к объекту в " +
                                $"настройках лаборатории '{claim.LaboratoryName}' #{claim.LaboratoryId}");

        if (!claim.CheckListId.HasValue)
            throw new Exception($"Не указан чек лист для заявки #{claim.Id}");

        var crudService = new DocChecklistsCrudService();
        var docCheckListModel = await crudService.GetAsync(claim.CheckListId.Value);
        if (docCheckListModel == null)
            throw new Exception($"Не найден чек #{claim.CheckListId.Value} лист для заявки #{claim.Id}");

        // For lab 7, address 3 and a given protocol type the key is "7_3_" followed by the type's
        // integer value. A null address gives "7__" followed by that value.
        var labAddressCacheKey = $"{claim.LaboratoryId}_{docCheckListModel.LaboratoryAddressId}_{(int)claim.ProtocolType}";
        if (!_labAddressCache.TryGetValue(labAddressCacheKey, out var laboratoryRegNumbers))
        {
            laboratoryRegNumbers = await GetLabAddressAsync(claim.LaboratoryId, docCheckListModel.LaboratoryAddressId, claim.ProtocolType);
            _labAddressCache.Add(labAddressCacheKey, laboratoryRegNumbers);
        }
        if (laboratoryRegNumbers.Count == 0)
            throw new Exception($"Отсутствуют адреса проведения испытаний " +
                                $" в настройках лаборатории '{claim.LaboratoryName}' #{claim.LaboratoryId}");

        // For claim 42 this gives "ПТЭ 00042" for technical expertise and "00042" for other types.
        // A non-blank NumberMask replaces both forms: the mask "L-{{No}}" gives "L-00042", with no
        // "ПТЭ" prefix.
        var protocolNo = claim.ProtocolType == FgisProtocolType.ПротоколТехническойЭкспертизы ? "ПТЭ " + claim.No.ToString().PadLeft(5, '0') : claim.No.ToString().PadLeft(5, '0');
        if (!string.IsNullOrWhiteSpace(claim.NumberMask)) 
            protocolNo = claim.NumberMask.Replace("{{No}}", claim.No.ToString().PadLeft(5, '0'));

        // All dates of the protocol come from the claim date, and exactly one sample and one phone
        // number are sent.
        var protocol = new ProtocolBiModel
        {
            BiId = claim.Id,
            LaboratoryRegNumber = claim.LaboratoryRegNumber,
            ProtocolNumber = protocolNo,
            ProtocolDate = claim.Dated,
            ResearchStartDate = claim.Dated,
            ResearchEndDate = claim.Dated,
            StatementDate = claim.Dated,
            ConsumerType = claim.GetConsumerBiType(),
            ConsumerName = claim.Client,
            ConsumerOgrn = claim.Ogrn,
            SamplesCount = 1,
            ModelGetDate = claim.Dated,
            ProtocolScan = new ProtocolScanBiModel
            {
                WebFilename = protocolOnlyFilename,
                Filename = protocolOnlyFilename,
                Data = protocolData
            },
            ConsumerPhones = new List<ConsumerPhoneBiModel>([new ConsumerPhoneBiModel
            {
                Number = claim.FgisPhone,
                Annex = null,
                IsRf = true
            }]),
            FullName = $"{claim.BrandName} {claim.ModelName}, {claim.FrameName}, {claim.Vin}, {claim.ReleaseYear} г.",
            DocNames = normDocs,
            ResearchAddress = laboratoryRegNumbers
        };
        // Equipment is gathered only for test protocols (ПротоколИспытаний). Other types send an
        // empty list, so a missing equipment mapping cannot fail them.
        protocol.Equipments = claim.ProtocolType == FgisProtocolType.ПротоколИспытаний ? await GetEquipmentsAsync(claim, parameters) : new List<IdNameBiModel>();
        protocol.ApprovedUsers = await GetApprovedUsersAsync(claim, parameters);
        protocol.ResearchObjInfo = await GetResearchObjInfoAsync(claim, parameters);

        return protocol;
    }

    /// <summary>
    /// Returns the scan files whose names start with the type prefix and end with the padded
    /// number, either after a space or in parentheses. With "00042", "ПИ протокол 00042.pdf" and
    /// "ПИ протокол(00042).pdf" match, while "ПИ 100042.pdf" and "ПИ 000421.pdf" do not. Case is
    /// ignored. A blank number or an empty list gives an empty result.
    /// </summary>
    private List<string> GetProtocolFilenames(List<string> filenames, string protocolNo, bool tek = false)
    {
        if (string.IsNullOrWhiteSpace(protocolNo))
            return new List<string>();

        if (filenames == null || filenames.Count == 0)
            return new List<string>();

        var fileType = tek ? "ПТЭ" : "ПИ";

        var patterns = new List<string>(new[]
        {
            $@"^{fileType}.* {protocolNo}\.pdf$",
            $@"^{fileType}.*\({protocolNo}\)\.pdf$"
        });

        return filenames.Where(path =>
        {
            var fileName = Path.GetFileName(path);
            return patterns.Any(pattern => System.Text.RegularExpressions.Regex.IsMatch(fileName, pattern,
                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.CultureInvariant));
        }).ToList();
    }

    /// <summary>
    /// Returns the FGIS ids, not local ids, of norm documents mapped to the lab through
    /// map_norm_docs. Documents without a positive FgisId are left out because they cannot be sent.
    /// </summary>
    private async Task<List<IdNameBiModel>> GetLabNormDocsAsync(int labId)
    {
        await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
        var normDocsResult = await connection.QueryAsync<IdNameBiModel>($@"SELECT d.FgisId AS Id, d.[Name]
                        FROM fgis_norm_docs d
                        WHERE     isnull (d.FgisId, 0) > 0
                              AND EXISTS
                                     (SELECT NULL
                                      FROM map_norm_docs md
                                      WHERE md.FgisNormDocId = d.Id AND md.LaboratoryId = @labId)", new
        {
            labId
        });
        return normDocsResult.ToList();
    }

    /// <summary>
    /// Returns the lab's FGIS addresses that have a positive FgisId and are flagged for the
    /// protocol type: UsePi for test protocols, UsePte otherwise. Rows with no LaboratoryAddressId
    /// always qualify. When labAddressId is null or 0, every address of the lab qualifies;
    /// otherwise only rows for that address do.
    /// </summary>
    private async Task<List<IdNameBiModel>> GetLabAddressAsync(int labId, int? labAddressId, FgisProtocolType protocolType)
    {
        await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
        var aaa = await connection.QueryAsync<IdNameBiModel>($@"SELECT a.FgisId AS Id, a.[Name]
                FROM fgis_address a
                WHERE a.LaboratoryId = @labId AND isnull (a.FgisId, 0) > 0
                AND (a.LaboratoryAddressId is null or isnull(@labAddressId, 0) = 0 or (isnull(@labAddressId, 0) <> 0 AND a.LaboratoryAddressId = @labAddressId))
                and a.{(protocolType == FgisProtocolType.ПротоколИспытаний ? nameof(FgisAddressModel.UsePi) : nameof(FgisAddressModel.UsePte))} = 1"
            , new
            {
                labId,
                labAddressId
            });
        return aaa.ToList();
    }

    private async Task<List<IdNameBiModel>> GetEquipmentsAsync(FgisDocClaimModel claim, ParametersResultModel parameters)
    {
        var gaugesIds = parameters.Parameters
            .Where(w => w.SourceType == SourceType.Предопределенный && w.MasterName == "Оборудование")
            .Select(ss => ss.MasterId)
            .Distinct().ToList();

        if (!gaugesIds.Any())
            throw new Exception("Отсутствует оборудование (лаб.) для выгрузки во ФГИС");

        var fgisEquipmentsService = new FgisEquipmentsService();
        var fgisEquipment = await fgisEquipmentsService.GetListAsync($@" x.{nameof(FgisEquipmentModel.LaboratoryId)} = @LaboratoryId
                        and isnull(x.{nameof(FgisEquipmentModel.FgisId)}, 0) > 0
                        and x.{nameof(FgisEquipmentModel.GaugeId)} in ({string.Join(',', gaugesIds)}) ", claim);

        if (gaugesIds.Count != fgisEquipment.Count)
        {
            var idsNotFound = gaugesIds.Where(w => !fgisEquipment.Any(a => a.GaugeId.HasValue && a.GaugeId.Value == w)).ToList();
            throw new Exception($"Количество оборудования по протоколам и по ФГИС отличается. Идентификаторы\r\n{string.Join(',', idsNotFound)}");
        }

        // The count check above ensures each returned record came from the filtered query, whose
        // filter requires a positive FgisId, so the null-forgiving access holds.
        return fgisEquipment.Select(s => new IdNameBiModel
        {
            Id = s.FgisId!.Value,
            Name = s.Name
        }).ToList();
    }

    /// <summary>
    /// Staff ids come from predefined parameters whose master is "Штатное расписание". Each staff
    /// role is joined to its FGIS employee and, through the staff-type mapping, to one or more FGIS
    /// functions. Only rows with positive FGIS ids for the lab's employees count. Every requested
    /// staff id must appear in the result, or the method throws.
    /// </summary>
    private async Task<List<ApprovedUserBiModel>> GetApprovedUsersAsync(FgisDocClaimModel claim,
        ParametersResultModel parameters)
    {
        var staffIds = parameters.Parameters
            .Where(w => w.SourceType == SourceType.Предопределенный && w.MasterName == "Штатное расписание")
            .Select(ss => ss.MasterId)
            .Distinct().ToList();

        await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
        var dataResult = await connection.QueryAsync<FgisEmployeeRoleFunctionModel>($@"SELECT x.StaffId,
                           x.StaffType,
                           e.FgisId AS EmployeeFgisId,
                           e.[Name] AS EmployeeFgisName,
                           x.FgisId AS PositionFgisId,
                           x.[Name] AS PositionFgisName,
                           f.FgisId AS FunctionFgisId,
                           f.[Name] AS FunctionFgisName
                    FROM fgis_employee_roles x
                         INNER JOIN fgis_employees e ON e.Id = x.FgisEmployeeId
                         INNER JOIN map_staff_type_fgis_functions t ON t.StaffType = x.StaffType
                         INNER JOIN fgis_employee_functions f ON f.Id = t.FgisEmployeeFunctionId
                    WHERE     isnull (x.FgisId, 0) > 0
                          AND isnull (e.FgisId, 0) > 0
                          AND isnull (f.FgisId, 0) > 0
                          AND e.LaboratoryId = @LaboratoryId
                          AND x.StaffId IN ({string.Join(',', staffIds)})", claim);
        var data = dataResult.ToList();

        var check = data.Select(ss => ss.StaffId).Distinct().ToList();
        // This compares the local staff ids found in the registry mapping with the requested
        // local staff ids, and lists the requested ones that were not found.
        if (check.Count() != staffIds.Count)
        {
            var idsNotFound = staffIds.Where(w => check.All(a => a != w)).ToList();
            throw new Exception($"Количество сотрудников по протоколам и по ФГИС отличается. Идентификаторы\r\n{string.Join(',', idsNotFound)}");
        }

        // A staff role mapped to two functions yields two rows with the same employee and
        // position. They merge into one approved user with two roles, and duplicate function ids
        // are dropped.
        var approvedUsers = data.GroupBy(d => new { d.StaffType, d.EmployeeFgisId, d.EmployeeFgisName, d.PositionFgisId, d.PositionFgisName }).Select(g => new ApprovedUserBiModel
        {
            Id = g.Key.EmployeeFgisId,
            Name = g.Key.EmployeeFgisName,
            Position = new IdNameBiModel
            {
                Id = g.Key.PositionFgisId,
                Name = g.Key.PositionFgisName
            },
            Roles = g.Select(x => new IdNameBiModel
            {
                Id = x.FunctionFgisId,
                Name = x.FunctionFgisName
            }).DistinctBy(r=>r.Id).ToList()
        }).ToList();

        return approvedUsers;
    }
    
    /// <summary>
    /// Builds one ResearchObjInfoBiModel for each measure mapping that applies to this claim. A
    /// mapping applies by checklist lab address, protocol type, claim date range and optional lists
    /// of config types, categories, transmissions and claim types. Placeholders in each mapped
    /// value are then filled from the claim's parameters.
    /// </summary>
    private async Task<List<ResearchObjInfoBiModel>> GetResearchObjInfoAsync(FgisDocClaimModel claim,
        ParametersResultModel parameters)
    {
        if (!claim.CheckListId.HasValue)
            throw new Exception($"Не указан чек лист для заявки #{claim.Id}");

        var configService = UiExts.GetCrudService<VehicleConfigModel>();
        // The vehicle configuration comes from the checklist's ConfigId. Only the first result is
        // used, for its ConfigTypeId.
        var configs = await configService.GetListAsync(
            $@" EXISTS
                             (SELECT NULL
                              FROM doc_checklists c
                              WHERE c.Id = @CheckListId AND c.ConfigId = x.Id) ", claim);

        if (configs.Count == 0)
            throw new Exception($"Не найдено исполнение для чек-листа #{claim.CheckListId}");

        var crudService = UiExts.GetCrudService<DocChecklistModel>();
        var docCheckListModel = await crudService.GetAsync(claim.CheckListId.Value);
        if (docCheckListModel == null)
            throw new Exception($"Не найден чек-лист #{claim.CheckListId.Value}");

        var configModel = configs.FirstOrDefault()!;
        // Mappings marked Все apply to both protocol types. Otherwise the mapping's type must
        // match the one derived here.
        var configType = claim.ProtocolType == FgisProtocolType.ПротоколИспытаний ? MeasureProtocolType.ПИ : MeasureProtocolType.ПТЭ;
        // Each lookup join is optional, but a joined row must have a positive FgisId. A null
        // EndDate means no upper date bound. Each list column holds comma-separated ids, and an
        // empty list matches everything. For example, "1,4,7" is wrapped as "[1,4,7]" for OPENJSON
        // and matches when the claim's value is 1, 4 or 7.
        var sql = $@"SELECT 
                           mm.Id,
                           fm.FgisId AS MeasuredPropertyId,
                           fm.[Name] AS MeasuredPropertyName,
                           u.FgisId AS MarkId,
                           u.[Name] AS MarkName,
                           nd.FgisId AS IdMethodId,
                           nd.[Name] AS IdMethodName,
                           mm.[Value],
                           mm.HasCustomNormDoc AS MissingDocument,
                           mm.CustomNormDoc AS Method,
                           /* 20250903 */
                           mm.CustomMeasure AS MeasuredPropertyText,
                           mm.HasCustomMeasure AS MissingMeasuredPropertyDocument,
                           mm.CustomMethodik AS Methodik,
                           md.FgisId AS IdMethodik,
                           md.[Name] AS IdMethodikName,
                           mm.HasCustomMethodik AS MissingMethodikDocument,
                           mm.HasCustomMark AS MissingMark,
                           mm.CustomMark AS MarkText
                    FROM map_measures mm
                         LEFT OUTER JOIN fgis_measures fm ON fm.Id = mm.FgisMeasureId
                         LEFT OUTER JOIN fgis_units u ON u.Id = mm.FgisUnitId
                         LEFT OUTER JOIN fgis_norm_docs nd ON nd.Id = mm.FgisNormDocId
                         LEFT OUTER JOIN fgis_testing_methods md ON md.Id = mm.FgisMethodikId
                    WHERE     (fm.Id IS NULL OR (fm.Id IS NOT NULL AND isnull (fm.FgisId, 0) > 0))
                          AND (u.Id IS NULL OR (u.Id IS NOT NULL AND isnull (u.FgisId, 0) > 0))
                          AND (nd.Id IS NULL OR (nd.Id IS NOT NULL AND isnull (nd.FgisId, 0) > 0))
                          AND (md.Id IS NULL OR (md.Id IS NOT NULL AND isnull (md.FgisId, 0) > 0))
                          AND mm.{nameof(MappingMeasureModel.LaboratoryAddressId)} = @{nameof(DocChecklistModel.LaboratoryAddressId)}                          
                          AND mm.{nameof(MappingMeasureModel.ProtocolType)} IN ({(int)MeasureProtocolType.Все}, {(int)configType})
                          AND @{nameof(FgisDocClaimModel.Dated)} BETWEEN mm.{nameof(MappingMeasureModel.StartDate)}
                                         AND isnull
                                             (mm.{nameof(MappingMeasureModel.EndDate)}, CONVERT (DATE, '9999-12-31', 120))
                          AND (isnull(trim(mm.{nameof(MappingMeasureModel.ConfigTypes)}), '') = '' OR (isnull(trim(mm.{nameof(MappingMeasureModel.ConfigTypes)}), '') <> '' 
                            AND EXISTS (
                                SELECT null
                                FROM OPENJSON(concat('[',mm.{nameof(MappingMeasureModel.ConfigTypes)}, ']')) 
                                WHERE CAST([value] AS INT) = @{nameof(VehicleConfigModel.ConfigTypeId)}
                            )))
/* -- */
                          AND (isnull(trim(mm.{nameof(MappingMeasureModel.Categories)}), '') = '' OR (isnull(trim(mm.{nameof(MappingMeasureModel.Categories)}), '') <> '' 
                            AND EXISTS (
                                SELECT null
                                FROM OPENJSON(concat('[',mm.{nameof(MappingMeasureModel.Categories)}, ']')) 
                                WHERE CAST([value] AS INT) = @{nameof(FgisDocClaimModel.CategoryId)}
                            )))
                          AND (isnull(trim(mm.{nameof(MappingMeasureModel.Transmissions)}), '') = '' OR (isnull(trim(mm.{nameof(MappingMeasureModel.Transmissions)}), '') <> '' 
                            AND EXISTS (
                                SELECT null
                                FROM OPENJSON(concat('[',mm.{nameof(MappingMeasureModel.Transmissions)}, ']')) 
                                WHERE CAST([value] AS INT) = @{nameof(FgisDocClaimModel.TransmissionType)}
                            )))
/* -- */
                          AND (isnull(trim(mm.{nameof(MappingMeasureModel.ClaimTypes)}), '') = '' OR (isnull(trim(mm.{nameof(MappingMeasureModel.ClaimTypes)}), '') <> '' 
                            AND EXISTS (
                                SELECT null
                                FROM OPENJSON(concat('[',mm.{nameof(MappingMeasureModel.ClaimTypes)}, ']')) 
                                WHERE CAST([value] AS INT) = @{nameof(FgisDocClaimModel.ClaimType)}
                            )))";

        await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
        // Property names must match the @-parameters in the SQL. TransmissionType comes from the
        // checklist, while ClaimType and CategoryId come from the claim.
        var resultsResult = await connection.QueryAsync<FgisDraftMeasureValueModel>(sql, new
                {
                    Dated = claim.Dated,
                    LaboratoryAddressId = docCheckListModel.LaboratoryAddressId,
                    ConfigTypeId = configModel.ConfigTypeId,
                    claim.ClaimType,
                    claim.CategoryId,
                    docCheckListModel.TransmissionType
                }
            );
        var results = resultsResult
            .ToList();

        // The lazy match keeps "{{a}} {{b}}" as two tags, and Singleline lets a tag span line
        // breaks.
        var regex = new System.Text.RegularExpressions.Regex("{{(.*?)}}", System.Text.RegularExpressions.RegexOptions.Singleline);
        var researchObjInfo = new List<ResearchObjInfoBiModel>();

        foreach (var result in results)
        {
            // The method, methodik and measured property each need an FGIS id unless their Missing
            // flag is set. With the flag set, the free text is sent instead of an id.
            if (!result.MissingDocument && !result.IdMethodId.HasValue)
                throw new Exception($"Для записи 'Выгружаемые показатели испытаний' #{result.Id} не указан метод");

            if (!result.MissingMethodikDocument && !result.IdMethodik.HasValue)
                throw new Exception($"Для записи 'Выгружаемые показатели испытаний' #{result.Id} не указана методика");

            if (!result.MissingMeasuredPropertyDocument && !result.MeasuredPropertyId.HasValue)
                throw new Exception($"Для записи 'Выгружаемые показатели испытаний' #{result.Id} не указан показатель");

            var rowInfo = new ResearchObjInfoBiModel
            {
                MeasuredProperty = !result.MissingMeasuredPropertyDocument ? new IdNameBiModel
                {
                    Id = result.MeasuredPropertyId!.Value,
                    Name = result.MeasuredPropertyName!
                } : null,
                MissingMeasuredPropertyDocument = result.MissingMeasuredPropertyDocument,
                MeasuredPropertyText = result.MissingMeasuredPropertyDocument ? result.MeasuredPropertyText : null,
                Mark = result.MarkId.HasValue ? new IdNameBiModel
                {
                    Id = result.MarkId.Value,
                    Name = result.MarkName!
                } : null,
                MissingMark = result.MissingMark,
                MarkText = result.MarkText,
                IdMethod = !result.MissingDocument ? new IdNameBiModel
                {
                    Id = result.IdMethodId!.Value,
                    Name = result.IdMethodName!
                } : null,
                MissingMethodDocument = result.MissingDocument,
                Method = result.MissingDocument ? result.Method : null,
                IdMethodik = !result.MissingMethodikDocument ? new IdNameBiModel
                {
                    Id = result.IdMethodik!.Value,
                    Name = result.IdMethodikName!
                } : null,
                MissingMethodikDocument = result.MissingMethodikDocument,
                Methodik = result.MissingMethodikDocument ? result.Methodik : null,
            };

            // Each "{{tag}}" is replaced by its parameter value. For example, "{{ speed }} km/h"
            // with parameter "speed" = 42 becomes "42 km/h", since braces are removed and the tag
            // trimmed before lookup. An unknown tag fails the claim, and a null value becomes an
            // empty string.
            var matches = regex.Matches(result.Value);
            if (matches.Count == 0)
                rowInfo.FactValue = result.Value;
            else
            {
                rowInfo.FactValue = result.Value;
                foreach (System.Text.RegularExpressions.Match match in matches)
                {
                    var tag = match.Value.Replace("{", "", StringComparison.InvariantCultureIgnoreCase)
                        .Replace("}", "", StringComparison.InvariantCultureIgnoreCase).Trim();

                    var parameter = parameters.Parameters.FirstOrDefault(f => f.Tag == tag);
                    if (parameter == null)
                        throw new Exception($"Для записи 'Выгружаемые показатели испытаний' #{result.Id} " +
                                            $"в значении указан неизвестный тэг '{tag}'");

                    var db = Convert.ToString(parameter.Value) ?? "";
                    rowInfo.FactValue = rowInfo.FactValue.Replace(match.Value, db);
                }
            }

            researchObjInfo.Add(rowInfo);
        }

        return researchObjInfo;
    }
}
