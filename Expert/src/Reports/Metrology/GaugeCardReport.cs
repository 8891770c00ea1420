using Dapper;
using DevExpress.Spreadsheet;
using Expert.Forms;
using Expert.Forms.Utils.Viewers;
using Expert.Reports;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using ReportLib;
using System.Data.Common;

namespace Expert.Reports.Metrology;

/// <summary>
/// Карточка оборудования — бланк пользователя с подстановкой <c>[[…]]</c> (<see cref="DocxTemplateFiller"/>). Берёт шаблон по лаборатории/адресу и дате печати, заполняет теги реквизитами одного средства, интервалами, условиями и журналами
/// </summary>
public class GaugeCardReport
{
    #region Fields

    private readonly ReportTemplatesService _templates = new();
    private readonly GaugeRegisterService _register = new();

    #endregion Fields
    #region Methods

    /// <summary>
    /// Формирует карточку оборудования <paramref name="gaugeId"/>: бланк по лаборатории/адресу и дате печати заполняется тегами реквизитов средства, интервалов, условий и журналов. <paramref name="on"/> — дата, на которую карточка печатается, по ней ищется бланк и собирается состояние из регистра; по умолчанию сегодня. Возвращает путь к готовому DOCX во временной папке и имя файла с расширением
    /// </summary>
    public async Task<(string path, string title)> ExecuteAsync(int gaugeId, DateTime? on = null)
    {
        // The time part is dropped so the template lookup and register reads for the same day
        // always compare against midnight; a caller passing a timestamp gets the same card as one
        // passing the bare date.
        var printedOn = (on ?? DateTime.Today).Date;

        // Read first because the template lookup needs the laboratory of the address and the
        // gauge's address id.
        var (gauge, address, source) = await ReadAsync(gaugeId, printedOn);

        // бланк ищется по лаборатории, адресу и на дату печати
        var (template, file) = await _templates
            .RequireAsync(FileType.БланкКарточкиОборудования, address.LaboratoryId, gauge.LaboratoryAddressId, printedOn);
        // Only the tags the template declares are produced, so tags are built after the template
        // is read, not before.
        var declared = DocxTemplateFiller.ReadTags(file, template.Name);

        var tags = GaugeCardTags.Build(source, declared);

        // журналы — таблицы тела по строке на запись
        var bodyRepeats = GaugeCardTags.BuildRowSets(source, declared);

        // Both the tag values and the row sets come from the same declared list, so a tag missing
        // from the template is neither filled nor repeated.
        var bytes = DocxTemplateFiller.Fill(file, tags, template.Name, bodyRepeats);

        var filename = Utils.Exts.GetTempFilename("docx");
        await File.WriteAllBytesAsync(filename, bytes);

        return (filename, FileTitle(gauge, "Карточка оборудования", ".docx"));
    }

    /// <summary>
    /// Файл тегов карточки. Берёт тот же бланк, что <see cref="ExecuteAsync(int, DateTime?)"/>, и собирает перечень тегов карточки с учётом тегов, которые этот бланк объявляет. Нет бланка или он не прочитан — полный перечень
    /// </summary>
    public async Task<(string path, string title)> ExecuteTagsAsync(int gaugeId, DateTime? on = null)
    {
        // Same normalisation as the card, so the tag list is built for the template the card would
        // use on that day.
        var printedOn = (on ?? DateTime.Today).Date;

        var (gauge, address, source) = await ReadAsync(gaugeId, printedOn);

        // бланк ищется по адресу и на дату печати — тот же поиск, что у самой карточки; нет бланка — полный перечень
        ReportTemplateModel? template = null;
        IReadOnlyCollection<string>? declared = null;
        try
        {
            // FindAsync rather than RequireAsync: a missing template is not an error here, the
            // full tag list is built instead.
            var (poured, file) = await _templates
                .FindAsync(FileType.БланкКарточкиОборудования, address.LaboratoryId, gauge.LaboratoryAddressId, printedOn);
            // Template is kept only when its data was read, so the workbook header never names a
            // template whose tags were not used.
            if (poured != null && file?.Data != null)
            {
                declared = DocxTemplateFiller.ReadTags(file.Data, poured.Name);
                template = poured;
            }
        }
        catch (Exception exception)
        {
            // Any read failure falls back to the full list with a null template name rather than
            // stopping the export.
            Program.Log.Warn(exception, "Бланк карточки не прочитан, перечень тегов строится без него");
        }

        // A null declared set means no filter, so every card tag is listed.
        var bytes = TagsWorkbook.Build(GaugeCardTags.Rows(source, declared), "Карточка оборудования", template?.Name);

        var filename = Utils.Exts.GetTempFilename("xlsx");
        await File.WriteAllBytesAsync(filename, bytes);

        return (filename, FileTitle(gauge, "Теги карточки", ".xlsx"));
    }

    /// <summary>
    /// Имя файла: подпись, инвентарный номер (или тег) средства и расширение
    /// </summary>
    private static string FileTitle(GaugeModel gauge, string caption, string extension)
    {
        // Inventory number wins over the tag; both blank gives the caption alone, e.g. "Карточка
        // оборудования" plus ".docx".
        var tag = !string.IsNullOrWhiteSpace(gauge.InvNo) ? gauge.InvNo.Trim() : gauge.Tag?.Trim();

        return Utils.Exts.ToSafeFileName(string.IsNullOrWhiteSpace(tag) ? caption : $"{caption} {tag}") + extension;
    }

    /// <summary>
    /// Читает средство, адрес лаборатории и данные для тегов карточки. <paramref name="printedOn"/> — дата печати, на которую из регистра берутся владелец и состояние
    /// </summary>
    private async Task<(GaugeModel gauge, LaboratoryAddressModel address, GaugeCardTags.Source source)> ReadAsync(
        int gaugeId, DateTime printedOn)
    {
        // One connection serves the register queries and the two date queries below; the services
        // above open their own.
        await using var loader = new SqlConnection(Program.LocalSettings.ConnectionString);
        await loader.OpenAsync();

        // Both lookups throw rather than return a partial card, since the template search needs
        // the address.
        var gauge = await new GaugesService().GetAsync(gaugeId)
            ?? throw new Exception($"Оборудование #{gaugeId} не найдено");

        var address = await new BaseCrudService<LaboratoryAddressModel>().GetAsync(gauge.LaboratoryAddressId)
            ?? throw new Exception($"Адрес лаборатории #{gauge.LaboratoryAddressId} не найден");

        var source = new GaugeCardTags.Source
        {
            Gauge = gauge,
            Type = await new BaseCrudService<GaugeTypeModel>().GetAsync(gauge.GaugeTypeId),
            Ranges = await new BaseCrudService<GaugeRangeModel>().GetListAsync(
                " x.GaugeTypeId = @GaugeTypeId ", new { gauge.GaugeTypeId }, orderBy: " x.Sort, x.Id "),
            Conditions = await new BaseCrudService<GaugeConditionModel>().GetListAsync(
                " x.GaugeTypeId = @GaugeTypeId ", new { gauge.GaugeTypeId }, orderBy: " x.Sort, x.Id "),
            Checks = await new GaugeChecksService().GetListAsync(
                " x.GaugeId = @gaugeId ", new { gaugeId }, orderBy: " x.Start, x.Id "),

            Owner = await _register.OwnerAtAsync(loader, null, gaugeId, printedOn),
            State = await _register.StateAtAsync(loader, null, gaugeId, printedOn),
            // дата принятия — из первого документа приёмки, иначе из первой записи регистра состояний
            ReceivedOn = await loader.ExecuteScalarAsync<DateTime?>(
                @"select coalesce(
                             (select top (1) Dated from dbo.doc_equipment_receipts
                               where GaugeId = @gaugeId order by Dated, Id),
                             (select top (1) Period from dbo.gauge_states
                               where GaugeId = @gaugeId order by Period, Id))",
                new { gaugeId }),
            // ввод в эксплуатацию — первая запись рабочего состояния в регистре
            CommissionedOn = await loader.ExecuteScalarAsync<DateTime?>(
                @"select top (1) s.Period
                    from dbo.gauge_states s
                         inner join dbo.gauge_state_kinds k on k.Id = s.StateKindId
                   where s.GaugeId = @gaugeId and k.IsOperational = 1
                   order by s.Period, s.Id",
                new { gaugeId }),

            LaboratoryName = address.LaboratoryName,
            PrintedOn = printedOn
        };

        // The address is returned alongside the source because callers need its laboratory id for
        // the template search.
        return (gauge, address, source);
    }

    /// <summary>
    /// Формирует карточку и открывает её в просмотре документа
    /// </summary>
    public static async Task OpenAsync(int gaugeId)
    {
        var (path, title) = await new GaugeCardReport().ExecuteAsync(gaugeId);

        var form = new WordViewForm(path, title);
        // A fresh Guid in the key lets several cards, even for the same gauge, stay open side by
        // side.
        Program.MainForm.OpenForm(form, $"gauge_card_{Guid.NewGuid():D}");
    }

    /// <summary>
    /// Формирует перечень тегов карточки и открывает его в просмотре таблицы
    /// </summary>
    public static async Task OpenTagsAsync(int gaugeId)
    {
        var (path, title) = await new GaugeCardReport().ExecuteTagsAsync(gaugeId);

        var form = new ExcelViewForm(path, title);
        // Separate key prefix keeps tag lists from colliding with cards of the same gauge.
        Program.MainForm.OpenForm(form, $"gauge_card_tags_{Guid.NewGuid():D}");
    }

    #endregion Methods
}
