/*
 * Prints labels for selected gauges from one laboratory address's label blank. It reads each gauge
 * with its latest check that started on or before the print date. Printing stops if any selected
 * gauge is missing or the gauges belong to more than one address. The method then reads the
 * blank's tags and the table cells that hold per-label tags. It fills document-wide values plus
 * one set of label rows laid out by those cells. `OpenAsync` runs this for today and shows the
 * result in a viewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Expert.Forms.Utils.Viewers;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using ReportLib;

namespace Expert.Reports.Metrology;

/// <summary>
/// Печать бирок на выделенные приборы по бланку адреса лаборатории.
/// </summary>
public class GaugeLabelsReport
{
    /// <summary>
    /// Строка выборки прибора с последней в пределах печати поверкой.
    /// </summary>
    private sealed class LabelRow
    {
        public int Id { get; set; }
        public string InvNo { get; set; }
        public string FactoryNo { get; set; }
        public string Tag { get; set; }
        public int LaboratoryAddressId { get; set; }
        public string TypeName { get; set; }
        public string Manufacturer { get; set; }
        public MetrologicalControlKind? ControlType { get; set; }
        /// <summary>
        /// CheckStart through IsRevoked are null when the gauge has no check starting on or before
        /// the print date, because the query joins checks with outer apply.
        /// </summary>
        public DateTime? CheckStart { get; set; }
        public DateTime? CheckExpired { get; set; }
        public bool? IsSuitable { get; set; }
        public bool? IsRevoked { get; set; }
    }

    private readonly ReportTemplatesService _templates = new();

    /// <summary>
    /// Заполняет бланк бирок и сохраняет документ во временный каталог.
    /// </summary>
    public async Task<(string Path, string FileName)> ExecuteAsync(
        IReadOnlyCollection<int> gaugeIds, DateTime? on = null)
    {
        // Without a date, labels show the state as of today.
        var printedOn = (on ?? DateTime.Today).Date;

        if (gaugeIds == null || gaugeIds.Count == 0)
            throw new DocxTemplateException("Не выбрано ни одного прибора, печатать бирки не на что.");

        var rows = await ReadAsync(gaugeIds, printedOn);

        if (rows.Count == 0)
            throw new DocxTemplateException(
                "Выбранные приборы не найдены: их могли удалить. Обновите список.");

        // Repeated ids are counted once. Example: ids {5, 5, 7} give 2 selected; if only 7 is
        // found, 1 of 2 is reported missing. A gauge without a matching type row is dropped by the
        // inner join and also counts as missing.
        var selected = gaugeIds.Distinct().Count();

        if (rows.Count < selected)
            throw new DocxTemplateException(
                $"Из {selected} выбранных приборов не найдено {selected - rows.Count}: их могли удалить. " +
                "Обновите список и выделите приборы заново, иначе лист вышел бы без их бирок.");

        // A single label sheet uses one address's blank, so the gauges must share one address.
        var addresses = rows.Select(s => s.LaboratoryAddressId).Distinct().ToList();

        if (addresses.Count > 1)
            throw new DocxTemplateException(
                $"В выделении приборы {addresses.Count} адресов лаборатории, а бирки печатаются " +
                "бланком одного адреса. Отберите список по адресу и выделите приборы заново.");

        // `addresses[0]` exists because `rows` is not empty at this point.
        var address = await new BaseCrudService<LaboratoryAddressModel>().GetAsync(addresses[0])
                      ?? throw new Exception($"Адрес лаборатории #{addresses[0]} не найден");

        var (template, data) = await _templates.RequireAsync(FileType.БланкБирок, address.LaboratoryId, address.Id, printedOn);

        var tags = DocxTemplateFiller.ReadTags(data, template.Name);

        var source = new GaugeLabelTags.Source
        {
            Items = rows.Select(ToItem).ToList(),
            LaboratoryName = address.LaboratoryName,
            LaboratoryAddress = address.Address1,
            PrintedOn = printedOn
        };

        // Only tags that belong to a single label are looked up in table cells. Document-wide tags
        // are filled from `values`.
        var placeTags = tags.Where(GaugeLabelTags.IsPlaceTag).ToList();
        var cells = DocxTemplateFiller.ReadRowCells(data, placeTags, template.Name);

        // If the blank has no label tags at all, this check is skipped.
        if (placeTags.Count > 0 && cells.Count == 0)
            throw new DocxTemplateException(
                $"В файле {template.Name} теги бирки стоят вне таблицы. Бирки печатаются строкой таблицы: " +
                "поставьте теги каждой бирки в свою ячейку.");

        var places = GaugeLabelTags.CheckPlaces(cells);

        var values = GaugeLabelTags.Build(source);
        // Lays out the labels in the cells found in the blank, in the order the query returned
        // them.
        var labels = GaugeLabelTags.BuildRows(source, places);

        var bytes = await Task.Run(() => DocxTemplateFiller.Fill(data, values, template.Name, [labels]));

        var filename = Exts.GetTempFilename("docx");
        await File.WriteAllBytesAsync(filename, bytes);

        return (filename, $"Бирки {address.Name}.docx");
    }

    /// <summary>
    /// Открывает заполненный документ в окне просмотра и распечатывает.
    /// </summary>
    /// <param name="gaugeIds">Приборы, у которых печатают бирки.</param>
    public static async Task OpenAsync(IReadOnlyCollection<int> gaugeIds)
    {
        // Errors from ExecuteAsync reach the caller, and no window opens.
        var (path, fileName) = await new GaugeLabelsReport().ExecuteAsync(gaugeIds);

        var f = new WordViewForm(path, fileName);

        // A fresh Guid key opens each print in its own window instead of reusing an earlier one.
        Program.MainForm.OpenForm(f, "gauge_labels_" + Guid.NewGuid(), true);
    }

    private static GaugeLabelTags.Item ToItem(LabelRow row)
    {
        // Check dates are printed only when the last check found suitability and was not revoked.
        // A null `IsSuitable` (no check) counts as unsuitable, and a null `IsRevoked` counts as
        // not revoked.
        var suitable = row.IsSuitable == true && row.IsRevoked != true;

        return new GaugeLabelTags.Item
        {
            Name = row.TypeName,
            Manufacturer = row.Manufacturer,
            FactoryNo = row.FactoryNo,
            InvNo = row.InvNo,
            Tag = row.Tag,
            ControlType = row.ControlType,
            CheckStart = suitable ? row.CheckStart : null,
            CheckExpired = suitable ? row.CheckExpired : null
        };
    }

    /// <summary>
    /// Приборы выборки с тем состоянием, которым они считались на выбранную дату.
    /// </summary>
    private static async Task<List<LabelRow>> ReadAsync(IReadOnlyCollection<int> gaugeIds, DateTime printedOn)
    {
        // Opens a new connection for each read and closes it when the method returns.
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        // состояние снимают с самой свежей поверки, начавшейся до даты печати
        var rows = await db.QueryAsync<LabelRow>(@"select g.Id,
                     g.InvNo,
                     g.FactoryNo,
                     g.Tag,
                     g.LaboratoryAddressId,
                     t.Name as TypeName,
                     t.Manufacturer,
                     t.ControlType,
                     ch.[Start] as CheckStart,
                     ch.Expired as CheckExpired,
                     ch.IsSuitable,
                     ch.IsRevoked
                from dbo.gauges g
                     inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
                     outer apply (select top (1) x.[Start], x.Expired, x.IsSuitable, x.IsRevoked
                                    from dbo.gauges_checks_vw x
                                   where x.GaugeId = g.Id
                                     and x.[Start] <= @printedOn
                                   order by x.[Start] desc, x.Id desc) ch
               where g.Id in @gaugeIds
               order by ltrim(rtrim(g.InvNo)), g.Id", new { gaugeIds, printedOn });

        // Rows are ordered by trimmed inventory number, then id, which sets the label order on the
        // sheet.
        return rows.ToList();
    }
}
