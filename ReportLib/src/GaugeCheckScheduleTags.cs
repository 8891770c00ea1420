/*
 * Builds the tag values for a verification or calibration log: one dictionary of header tags, plus
 * one dictionary per instrument row. Build formats the period and print dates and copies the
 * laboratory and signer texts. It then maps each item to a row numbered from 1 and passes the
 * report-wide control kind, so every row words its missing-control note the same way. Row builds
 * its multi-line cells through NameText and AccuracyText. These join non-blank trimmed parts with
 * CRLF via Add, so blank inputs give empty cells, not stray line breaks.
 */
using ExpertModels.Laboratory;

namespace ReportLib;

/// <summary>
/// Теги журнала учета проведения поверки или калибровки. Для каждой строки журнала указываются прибор, его характеристики и интервал.
/// Также указываются последняя дата, срок действия, исполнитель и фактическая дата.
/// </summary>
public static class GaugeCheckScheduleTags
{
    /// <summary>
    /// Used with the invariant culture so output does not depend on machine settings, e.g. 5 March
    /// 2024 becomes "05.03.2024".
    /// </summary>
    private const string DateFormat = "dd.MM.yyyy";

    /// <summary>
    /// Общие теги журнала и теги его строк. Пустые поля остаются пустыми ячейками.
    /// </summary>
    public static (IReadOnlyDictionary<string, string> Tags, IReadOnlyList<IReadOnlyDictionary<string, string>> Rows) Build(Source source)
    {
        ArgumentNullException.ThrowIfNull(source);

        // Header texts go in exactly as given, so a null name or position stays null in the
        // dictionary; only the three dates are always filled.
        Dictionary<string, string> tags = new(StringComparer.Ordinal)
        {
            ["s_period_from"] = source.PeriodFrom.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture),
            ["s_period_to"] = source.PeriodTo.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture),
            ["s_printed_on"] = source.PrintedOn.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture),
            ["s_lab"] = source.LaboratoryName,
            ["s_address_name"] = source.LaboratoryAddressName,
            ["s_head_name"] = source.HeadName,
            ["s_head_position"] = source.HeadPosition,
            ["s_metrologist_name"] = source.MetrologistName,
            ["s_metrologist_position"] = source.MetrologistPosition
        };

        // A null Items list gives zero rows instead of throwing. Row numbers come from position,
        // so the third item gets r_no "3".
        List<IReadOnlyDictionary<string, string>> rows = (source.Items ?? []).Select((item, index) => Row(item, index + 1, source.Control)).ToList();
        return (tags, rows);
    }

    /// <summary>
    /// Plain string fields such as RangesText and CheckChecker pass through unchanged and may be
    /// null; only the composed texts, interval and dates fall back to empty strings.
    /// </summary>
    private static IReadOnlyDictionary<string, string> Row(Item item, int no, MetrologicalControlKind control) => new Dictionary<string, string>(StringComparer.Ordinal)
    {
        ["r_no"] = no.ToString(System.Globalization.CultureInfo.InvariantCulture),
        // Тип, через строку программное обеспечение с версией, заводской и инвентарный номера, номер в реестре.
        ["r_name"] = NameText(item),
        // Диапазоны.
        ["r_range"] = item.RangesText,
        // Класс точности и пределы допускаемой погрешности.
        ["r_accuracy"] = AccuracyText(item),
        ["r_technical"] = item.TechnicalCharacteristics?.Trim(),
        ["r_interval"] = item.CheckIntervalMonths?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
        ["r_last"] = DateText(item.CheckStart),
        // Срок действия или отметка, что действующего контроля нет.
        ["r_plan"] = PlanText(item, control),
        ["r_checker"] = item.CheckChecker,
        ["r_fact"] = DateText(item.CheckDone)
    };

    private static string NameText(Item item)
    {
        List<string> lines = [];
        Add(lines, item.TypeName);
        if (!string.IsNullOrWhiteSpace(item.SoftwareName))
        {
            // The software line appears only when a name exists; a version without a name is
            // dropped entirely.
            string software = "с программным обеспечением " + item.SoftwareName.Trim();
            if (!string.IsNullOrWhiteSpace(item.SoftwareVersion))
            {
                software += ", версия " + item.SoftwareVersion.Trim();
            }
            Add(lines, software);
        }

        // Factory and inventory numbers share one comma-separated line, e.g. "зав.№ 123, инв.№
        // 45"; if both are blank, no line is added.
        List<string> numbers = [];
        if (!string.IsNullOrWhiteSpace(item.FactoryNo))
        {
            numbers.Add("зав.№ " + item.FactoryNo.Trim());
        }
        if (!string.IsNullOrWhiteSpace(item.InvNo))
        {
            numbers.Add("инв.№ " + item.InvNo.Trim());
        }
        if (numbers.Count > 0)
        {
            Add(lines, string.Join(", ", numbers));
        }
        if (!string.IsNullOrWhiteSpace(item.GrsiNo))
        {
            Add(lines, "№ " + item.GrsiNo.Trim());
        }

        // With every part blank, the list is empty and the cell becomes an empty string.
        return string.Join("\r\n", lines);
    }

    private static string AccuracyText(Item item)
    {
        List<string> lines = [];
        Add(lines, item.AccuracyClass);
        Add(lines, item.ErrorLimitsText);
        return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Any CheckExpired value wins. Only when it is missing does the row show the note, phrased by
    /// the report's control kind, not the item's.
    /// </summary>
    private static string PlanText(Item item, MetrologicalControlKind control) => item.CheckExpired.HasValue
        ? DateText(item.CheckExpired)
        : "нет действующей " + ControlOf(control);

    /// <summary>
    /// Every kind other than the two listed, including undefined enum values, gets the verification
    /// wording.
    /// </summary>
    private static string ControlOf(MetrologicalControlKind control) => control switch
    {
        MetrologicalControlKind.Аттестация => "аттестации",
        MetrologicalControlKind.Калибровка => "калибровки",
        _ => "поверки"
    };

    /// <summary>
    /// A null date becomes an empty string rather than null, so the cell prints blank.
    /// </summary>
    private static string DateText(DateTime? value) => value?.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;

    private static void Add(List<string> values, string value)
    {
        // Null, empty and whitespace-only values are skipped, and kept values are trimmed, so
        // joined cells never contain blank lines.
        if (!string.IsNullOrWhiteSpace(value))
        {
            values.Add(value.Trim());
        }
    }

    public class Source
    {
        public DateTime PeriodFrom { get; set; }
        public DateTime PeriodTo { get; set; }
        public DateTime PrintedOn { get; set; }
        public MetrologicalControlKind Control { get; set; }
        public string LaboratoryName { get; set; }
        public string LaboratoryAddressName { get; set; }
        public string HeadName { get; set; }
        public string HeadPosition { get; set; }
        public string MetrologistName { get; set; }
        public string MetrologistPosition { get; set; }
        /// <summary>
        /// Defaults to an empty list, but a caller may still set null; Build treats that as no
        /// rows.
        /// </summary>
        public IReadOnlyList<Item> Items { get; set; } = [];
    }

    /// <summary>
    /// Строка журнала.
    /// </summary>
    public class Item
    {
        public string TypeName { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public string FactoryNo { get; set; }
        public string InvNo { get; set; }
        public string GrsiNo { get; set; }
        public string RangesText { get; set; }
        public string AccuracyClass { get; set; }
        public string ErrorLimitsText { get; set; }
        public string TechnicalCharacteristics { get; set; }
        public int? CheckIntervalMonths { get; set; }
        public DateTime? CheckStart { get; set; }
        public DateTime? CheckExpired { get; set; }
        public string CheckChecker { get; set; }
        public DateTime? CheckDone { get; set; }
    }
}
