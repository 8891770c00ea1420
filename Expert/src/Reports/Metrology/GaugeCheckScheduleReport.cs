/*
 * Builds a laboratory's gauge verification or calibration schedule as a .docx. The `kind` passed
 * to the constructor supplies the message wording, the control value, the blank type and the
 * title. The method first checks the address and the period, then loads the address record. It
 * reads the head and expert signers valid on today's date, turns the caller's items into tag
 * values and a row set, fills the address's blank and writes the result to a temporary file. The
 * address is loaded before the empty-items check because that error message names it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Laboratory;
using ReportLib;

namespace Expert.Reports.Metrology;

/// <summary>
/// График поверки СИ и график калибровки СИ для лаборатории: один и тот же бланк,
/// два документа, в каждом только своё оборудование.
/// </summary>
public class GaugeCheckScheduleReport(GaugeScheduleKind kind)
{
    /// <summary>
    /// Fetches the blank chosen by `kind.Blank` for the address and date.
    /// </summary>
    private readonly ReportTemplatesService _templates = new();

    /// <summary>
    /// Заполняет бланк и сохраняет документ во временный каталог.
    /// </summary>
    /// <returns>
    /// Path — путь к уже заполненному файлу,
    /// FileName — имя файла, под которым его сохраняют или печатают.
    /// </returns>
    public async Task<(string Path, string FileName)> ExecuteAsync(int laboratoryAddressId, DateTime periodFrom, DateTime periodTo,
        IReadOnlyList<GaugeCheckScheduleTags.Item> items)
    {
        if (laboratoryAddressId <= 0)
            throw new DocxTemplateException("Выберите адрес лаборатории.");

        // Times are dropped, so 10.01 18:00 to 10.01 09:00 becomes a one-day period instead of
        // failing the order check.
        periodFrom = periodFrom.Date;
        periodTo = periodTo.Date;

        if (periodFrom > periodTo)
            throw new DocxTemplateException($"Начало периода {kind.Of} не может быть позже окончания.");

        // Accepts only periods with years from 2000 to 9998.
        if (periodFrom.Year < 2000 || periodTo.Year > 9998)
            throw new DocxTemplateException($"Период {kind.Of} указан неверно.");

        // Signers and the blank are chosen as of the print date, not as of the period.
        var printedOn = DateTime.Today;

        var address = await new BaseCrudService<LaboratoryAddressModel>().GetAsync(laboratoryAddressId)
                      ?? throw new Exception($"Адрес лаборатории #{laboratoryAddressId} не найден");

        if (items == null || items.Count <= 0)
            throw new DocxTemplateException(
                $"На адресе «{address.Name}» нет {kind.Nothing} " +
                $"с {periodFrom:dd.MM.yyyy} по {periodTo:dd.MM.yyyy}.");

        // Rows for this address come before the "all addresses" rows, so `Require` prefers the
        // address's own signer.
        var signers = await LaboratorySigners.ReadAsync(address.LaboratoryId, laboratoryAddressId, printedOn);
        // Throws a DocxTemplateException naming the role if no head is valid on the print date.
        var head = LaboratorySigners.Require(signers, StaffPlanType.Руководитель, kind.Of);
        var metrologist = LaboratorySigners.Require(signers, StaffPlanType.Эксперт, kind.Of);

        var (values, sets) = GaugeCheckScheduleTags.Build(new GaugeCheckScheduleTags.Source
        {
            PeriodFrom = periodFrom,
            PeriodTo = periodTo,
            PrintedOn = printedOn,
            Control = kind.Control,
            LaboratoryName = address.LaboratoryName,
            LaboratoryAddressName = address.Name,
            HeadName = head.NameShort,
            HeadPosition = head.Position,
            MetrologistName = metrologist.NameShort,
            MetrologistPosition = metrologist.Position,
            Items = items,
        });

        var (template, data) = await _templates.RequireAsync(kind.Blank, address.LaboratoryId, laboratoryAddressId, printedOn);

        // The fill runs on the thread pool, with the item rows passed as a single row set.
        var bytes = await Task.Run(() => DocxTemplateFiller.Fill(data, values, template.Name, [sets]));

        var filename = Exts.GetTempFilename("docx");
        await File.WriteAllBytesAsync(filename, bytes);

        // Returns the temporary path and, separately, a readable file name built from the title,
        // the address and the period.
        return (filename,
            $"{kind.Title} {address.Name} с {periodFrom:dd.MM.yyyy} по {periodTo:dd.MM.yyyy}.docx");
    }
}
