using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using ReportLib;

namespace Expert.Reports.Metrology;

/// <summary>
/// График технического обслуживания СИ лаборатории, заполняется на один адрес
/// лаборатории. Разделы графика (СИ, ИО, ВО) берутся из вида каждого прибора,
/// период и первая дата едины на весь лист.
/// </summary>
public class MaintenanceScheduleReport
{
    /// <summary>
    /// Род документа, нужен тексту сообщений.
    /// </summary>
    private const string Of = "графика технического обслуживания";

    /// <summary>
    /// Строка сетки: СИ, ИО или ВО выбранного адреса лаборатории на период.
    /// </summary>
    public sealed class Item
    {
        /// <summary>
        /// Прибор, к которому относится строка.
        /// </summary>
        public int GaugeId { get; init; }

        /// <summary>
        /// Вид прибора из классификатора, без него прибор не пишется в график.
        /// </summary>
        public GaugeKind? Kind { get; init; }

        /// <summary>
        /// Наименование прибора из классификатора.
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Заводской №.
        /// </summary>
        public string FactoryNo { get; init; }

        /// <summary>
        /// Тех./учетный №.
        /// </summary>
        public string InvNo { get; init; }

        /// <summary>
        /// Методика (инструкция) обслуживания.
        /// </summary>
        public string Procedure { get; init; }

        /// <summary>
        /// Вид обслуживания.
        /// </summary>
        public string MaintenanceKindName { get; init; }

        /// <summary>
        /// Срок обслуживания в днях.
        /// </summary>
        public int? PeriodDays { get; init; }
    }

    private readonly ReportTemplatesService _templates = new();

    /// <summary>
    /// Заполняет бланк и сохраняет документ во временный каталог.
    /// </summary>
    /// <returns>
    /// Path — путь к уже заполненному файлу, FileName — имя файла,
    /// под которым его сохраняют или печатают.
    /// </returns>
    public async Task<(string Path, string FileName)> ExecuteAsync(int laboratoryAddressId, DateTime periodFrom, DateTime periodTo, DateTime firstDate,
        IReadOnlyList<Item> items)
    {
        if (laboratoryAddressId <= 0)
            throw new DocxTemplateException("Выберите адрес лаборатории.");

        periodFrom = periodFrom.Date;
        periodTo = periodTo.Date;
        firstDate = firstDate.Date;

        if (periodFrom > periodTo)
            throw new DocxTemplateException("Начало периода графика технического обслуживания не может быть позже окончания.");

        if (periodFrom.Year < 2000 || periodTo.Year > 9998)
            throw new DocxTemplateException("Период графика технического обслуживания указан неверно.");

        // Both period ends count as inside, so the first maintenance may fall on periodFrom or
        // periodTo.
        if (firstDate < periodFrom || firstDate > periodTo)
            throw new DocxTemplateException(
                $"Дата первого ТО {firstDate:dd.MM.yyyy} должна лежать внутри периода " +
                $"с {periodFrom:dd.MM.yyyy} по {periodTo:dd.MM.yyyy}.");

        var printedOn = DateTime.Today;

        var address = await new BaseCrudService<LaboratoryAddressModel>().GetAsync(laboratoryAddressId)
                      ?? throw new Exception($"Адрес лаборатории #{laboratoryAddressId} не найден");

        if (items == null || items.Count <= 0)
            throw new DocxTemplateException($"На адресе «{address.Name}» нет оборудования с видами технического обслуживания. " +
                                            "Виды ТО задаются в карточке прибора.");

        // A device can have several maintenance kinds and so several rows. Grouping by GaugeId
        // reports each device once. A device with no inventory number is shown as its name plus
        // #id, for example "Весы #12".
        var withoutKind = items.Where(w => !w.Kind.HasValue).GroupBy(g => g.GaugeId).Select(s => s.First())
            .Select(s => string.IsNullOrWhiteSpace(s.InvNo) ? $"{s.Name?.Trim()} #{s.GaugeId}" : s.InvNo.Trim()).ToList();

        // At most five devices are listed, and the rest are summed up as "and others", which keeps
        // the message readable.
        if (withoutKind.Count > 0)
            throw new DocxTemplateException($"У {withoutKind.Count} ед. оборудования адреса «{address.Name}» в классификаторе не указан " + 
                                            $"вид (СИ, ИО или ВО): {string.Join(", ", withoutKind.Take(5))}{(withoutKind.Count > 5 ? " и другие" : string.Empty)}" +
                                            $". Без вида не понять, в какой раздел графика их ставить.");

        var signers = await LaboratorySigners.ReadAsync(address.LaboratoryId, laboratoryAddressId, printedOn);
        var head = LaboratorySigners.Require(signers, StaffPlanType.Руководитель, Of);
        var metrologist = LaboratorySigners.Require(signers, StaffPlanType.Эксперт, Of);

        // This step is reached only when every item has a Kind, so the later Kind.Value cannot
        // throw.
        var source = new MaintenanceScheduleTags.Source
        {
            PeriodFrom = periodFrom,
            PeriodTo = periodTo,
            FirstDate = firstDate,
            PrintedOn = printedOn,
            LaboratoryName = address.LaboratoryName,
            LaboratoryAddressName = address.Name,
            HeadName = head.NameShort,
            HeadPosition = head.Position,
            MetrologistName = metrologist.NameShort,
            MetrologistPosition = metrologist.Position,
            Items = items.Select(s => new MaintenanceScheduleTags.Item
            {
                GaugeId = s.GaugeId,
                Kind = s.Kind.Value,
                Name = s.Name,
                FactoryNo = s.FactoryNo,
                InvNo = s.InvNo,
                Procedure = s.Procedure,
                MaintenanceKindName = s.MaintenanceKindName,
                PeriodDays = s.PeriodDays
            }).ToList()
        };

        var (template, data) = await _templates.RequireAsync(FileType.БланкГрафикаТо, address.LaboratoryId, laboratoryAddressId, printedOn);

        // The tags actually present in the blank are passed on, and the set of sections filled
        // depends on them. This is why this report, unlike the calibration schedule, passes
        // several table sets.
        var uniques = DocxTemplateFiller.ReadTags(data, template.Name);
        var (values, sets) = MaintenanceScheduleTags.Build(source, uniques);

        var bytes = await Task.Run(() => DocxTemplateFiller.Fill(data, values, template.Name, sets));

        // The file goes to a new temporary name, so repeated runs never overwrite a document that
        // is already open.
        var filename = Exts.GetTempFilename("docx");
        await File.WriteAllBytesAsync(filename, bytes);

        return (filename,
            $"График ТО {address.Name} с {periodFrom:dd.MM.yyyy} по {periodTo:dd.MM.yyyy}.docx");
    }
}
