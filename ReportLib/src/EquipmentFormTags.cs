/*
 * Builds template tag values for an equipment accounting form. Build takes a Source and produces
 * form-level values keyed f_* and one dictionary per item keyed r_*, numbered from 1. Each r_*
 * value is assembled by a small text builder from Item fields. The builders send every piece
 * through Add, so blank fields are dropped without leaving stray separators. The only state shared
 * between calls is the cached ru-RU culture and the date format.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ArshinLib;
using ExpertModels.Laboratory;

namespace ReportLib;

/// <summary>
/// Метки для формы учёта оборудования. Собирает словарь «метка → значение»
/// для шаблона и перебираемую таблицу позиций.
/// </summary>
public static class EquipmentFormTags
{
    /// <summary>
    /// Form-level input: the kind picks the form number and heading text, PrintedOn feeds both date
    /// tags, and Items become the table rows.
    /// </summary>
    public class Source
    {
        public GaugeKind Kind { get; set; }
        public DateTime PrintedOn { get; set; }
        public string LaboratoryName { get; set; }
        /// <summary>Населённый пункт (город расположения лаборатории).</summary>
        public string LaboratoryAddressName { get; set; }
        public string LaboratoryAddress { get; set; }
        /// <summary>
        /// Defaults to an empty array, but Build still accepts null here and treats it as no items.
        /// </summary>
        public IReadOnlyList<Item> Items { get; set; } = Array.Empty<Item>();
    }

    /// <summary>Одна позиция учёта — готовые значения, без логики выбора.</summary>
    public class Item
    {
        public string TypeName { get; set; }
        public string GrsiNo { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturerCountry { get; set; }
        public int? ProducedYear { get; set; }
        public string FactoryNo { get; set; }
        public string InvNo { get; set; }
        public DateTime? CommissionedOn { get; set; }
        public string ProductCharacteristics { get; set; }
        /// <summary>Группы и модификации средства измерений.</summary>
        public string TestedObjectGroups { get; set; }
        public string TechnicalCharacteristics { get; set; }
        public string Purpose { get; set; }
        public string AccuracyClass { get; set; }
        public string RangesText { get; set; }
        /// <summary>Метрологические характеристики (пределы погрешности).</summary>
        public string ErrorLimitsText { get; set; }
        /// <summary>
        /// Rendered by IntervalText as months, or as whole years when the count divides by 12.
        /// </summary>
        public int? CheckIntervalMonths { get; set; }
        public string CheckDocument { get; set; }
        public DateTime? CheckStart { get; set; }
        public DateTime? CheckExpired { get; set; }
        /// <summary>
        /// Passed to ArshinLink.ToUrl to fill the r_arshin tag.
        /// </summary>
        public string CheckArshinId { get; set; }
        public string OwnershipTypeName { get; set; }
        public string OwnerName { get; set; }
        public string ContractName { get; set; }
        public string InstallLocation { get; set; }
        /// <summary>
        /// Per-item address used by PlaceText for r_place, separate from Source.LaboratoryAddress,
        /// which fills f_address.
        /// </summary>
        public string LaboratoryAddress { get; set; }
    }

    /// <summary>
    /// Short day.month.year pattern, always rendered with the invariant culture so the separators
    /// do not depend on the machine.
    /// </summary>
    private const string DateFormat = "dd.MM.yyyy";
    /// <summary>
    /// Cached once and used only for the long f_date, which gives the day, the full Russian month
    /// name and the year followed by "г.".
    /// </summary>
    private static readonly System.Globalization.CultureInfo Ru =
        System.Globalization.CultureInfo.GetCultureInfo("ru-RU");

    /// <summary>
    /// Возвращает целые значения (<c>f_*</c>) и перебираемую таблицу позиций (<c>r_*</c>).
    /// </summary>
    public static (IReadOnlyDictionary<string, string> Scalars,
        IReadOnlyList<IReadOnlyDictionary<string, string>> Rows) Build(Source source)
    {
        // A null source throws, but null Items and null strings inside it are tolerated further
        // down.
        ArgumentNullException.ThrowIfNull(source);

        // Ordinal comparison means tag names must match the template exactly, including case.
        var scalars = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["f_no"] = FormNo(source.Kind),
            ["f_kind"] = KindText(source.Kind),
            ["f_kind_short"] = source.Kind.ToString(),
            ["f_date"] = source.PrintedOn.ToString("d MMMM yyyy 'г.'", Ru),
            ["f_date_short"] = source.PrintedOn.ToString(DateFormat,
                System.Globalization.CultureInfo.InvariantCulture),
            ["f_lab"] = source.LaboratoryName,
            ["f_address_name"] = source.LaboratoryAddressName,
            ["f_address"] = source.LaboratoryAddress,
            ["f_count"] = (source.Items?.Count ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
        };

        // Метки позиции штампуются в КАЖДОЙ строке таблицы; номер — сквозной.
        var rows = (source.Items ?? Array.Empty<Item>()).Select((s, i) => Row(s, i + 1)).ToList();
        return (scalars, rows);
    }

    /// <summary>
    /// Unknown kinds fall back to form "2", the same number as СИ.
    /// </summary>
    public static string FormNo(GaugeKind kind) => kind switch
    {
        GaugeKind.СИ => "2",
        GaugeKind.ИО => "3",
        GaugeKind.ВО => "4",
        _ => "2",
    };

    /// <summary>
    /// Unknown kinds give an empty heading, while FormNo still returns "2" for them.
    /// </summary>
    public static string KindText(GaugeKind kind) => kind switch
    {
        GaugeKind.СИ => "средствами измерений (СИ)",
        GaugeKind.ИО => "испытательным оборудованием (ИО)",
        GaugeKind.ВО => "вспомогательным оборудованием (ВО)",
        _ => string.Empty,
    };

    /// <summary>
    /// Returns a new dictionary for each item, so the rows share no mutable state; `no` is the
    /// 1-based position from Build.
    /// </summary>
    private static IReadOnlyDictionary<string, string> Row(Item item, int no)
    {
        return new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["r_no"] = no.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["r_product"] = item.ProductCharacteristics,
            // Группы и модификации СИ — штампуются в каждую строку таблицы,
            // по аналогии с остальными метками позиции.
            ["r_groups"] = item.TestedObjectGroups,
            ["r_name"] = NameText(item),
            ["r_maker"] = MakerText(item),
            ["r_ids"] = IdsText(item),
            ["r_range"] = item.RangesText,
            ["r_accuracy"] = AccuracyText(item),
            ["r_technical"] = item.TechnicalCharacteristics,
            ["r_check"] = CheckText(item),
            ["r_arshin"] = ArshinLink.ToUrl(item.CheckArshinId),
            ["r_purpose"] = item.Purpose,
            ["r_owner"] = OwnerText(item),
            ["r_place"] = PlaceText(item),
        };
    }

    /// <summary>
    /// Joins type name, optional software clause and registry number with spaces. The version is
    /// appended only when a software name exists, so a lone version is dropped.
    /// </summary>
    private static string NameText(Item item)
    {
        var parts = new List<string>();
        Add(parts, item.TypeName);
        if (!string.IsNullOrWhiteSpace(item.SoftwareName))
        {
            Add(parts, "с программным обеспечением " + item.SoftwareName.Trim()
                       + (string.IsNullOrWhiteSpace(item.SoftwareVersion) ? string.Empty
                          : " версия " + item.SoftwareVersion.Trim()));
        }
        if (!string.IsNullOrWhiteSpace(item.GrsiNo))
        {
            Add(parts, "№ " + item.GrsiNo.Trim());
        }
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Gives "country, manufacturer, year г."; the pattern `is &gt; 0` skips a null, zero or
    /// negative year.
    /// </summary>
    private static string MakerText(Item item)
    {
        var parts = new List<string>();
        Add(parts, item.ManufacturerCountry);
        Add(parts, item.Manufacturer);
        if (item.ProducedYear is > 0)
        {
            Add(parts, $"{item.ProducedYear} г.");
        }
        return string.Join(", ", parts);
    }

    /// <summary>
    /// Only the year of CommissionedOn is used, so for example a commissioning date in any month of
    /// year Y gives "Y год".
    /// </summary>
    private static string IdsText(Item item)
    {
        var parts = new List<string>();
        if (item.CommissionedOn.HasValue)
        {
            Add(parts, $"{item.CommissionedOn.Value.Year} год");
        }
        if (!string.IsNullOrWhiteSpace(item.FactoryNo))
        {
            Add(parts, "зав.№ " + item.FactoryNo.Trim());
        }
        if (!string.IsNullOrWhiteSpace(item.InvNo))
        {
            Add(parts, "инв.№ " + item.InvNo.Trim());
        }
        return string.Join(", ", parts);
    }

    /// <summary>Класс точности и метрологические характеристики — через перенос строки.</summary>
    private static string AccuracyText(Item item)
    {
        // AccuracyClass and ErrorLimitsText go on separate lines. If either is blank, only the
        // other one appears, with no leading or trailing line break.
        var parts = new List<string>();
        Add(parts, item.AccuracyClass);
        Add(parts, item.ErrorLimitsText);
        return string.Join("\r\n", parts);
    }

    private static string CheckText(Item item)
    {
        // With neither a document number nor a start date, the cell is empty even when an expiry
        // date or interval is set.
        if (string.IsNullOrWhiteSpace(item.CheckDocument) && !item.CheckStart.HasValue)
        {
            return string.Empty;
        }
        var parts = new List<string>();
        // Add drops the null, so a cell with only a start date begins with "от".
        Add(parts, string.IsNullOrWhiteSpace(item.CheckDocument) ? null : "№ " + item.CheckDocument.Trim());
        if (item.CheckStart.HasValue)
        {
            Add(parts, "от " + item.CheckStart.Value.ToString(DateFormat,
                System.Globalization.CultureInfo.InvariantCulture));
        }
        if (item.CheckExpired.HasValue)
        {
            Add(parts, "до " + item.CheckExpired.Value.ToString(DateFormat,
                System.Globalization.CultureInfo.InvariantCulture));
        }
        // IntervalText returns an empty string for missing or non-positive months, and Add would
        // skip it anyway.
        var interval = IntervalText(item.CheckIntervalMonths);
        if (!string.IsNullOrWhiteSpace(interval))
        {
            Add(parts, interval);
        }
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Non-multiples of 12 stay in months: 18 gives "18 мес.". Multiples become years with the
    /// Russian plural form chosen by the last digits.
    /// </summary>
    private static string IntervalText(int? months)
    {
        if (months == null || months <= 0)
        {
            return string.Empty;
        }
        if (months.Value % 12 != 0)
        {
            return $"{months} мес.";
        }
        var years = months.Value / 12;
        // Worked cases: 12 gives 1, then "год"; 24 gives 2, then "года"; 60 gives 5, then "лет";
        // 132 gives 11, which fails the first test because 11 % 100 is 11, so it falls through to
        // "лет".
        var word = years % 10 == 1 && years % 100 != 11 ? "год"
            : years % 10 is >= 2 and <= 4 && years % 100 is < 12 or > 14 ? "года"
            : "лет";
        return $"{years} {word}";
    }

    private static string OwnerText(Item item)
    {
        var parts = new List<string>();
        // The ownership type gets a trailing period, so a contract name follows it as a new
        // sentence.
        Add(parts, string.IsNullOrWhiteSpace(item.OwnershipTypeName) ? null
            : item.OwnershipTypeName.Trim() + ".");
        Add(parts, item.ContractName);
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Адрес + место установки. Если все слова одного текста целиком лежат в
    /// другом, выводится один текст, чтобы не писать дважды.
    /// </summary>
    private static string PlaceText(Item item)
    {
        // Both texts are trimmed before the emptiness checks, so whitespace-only values count as
        // missing.
        var location = (item.InstallLocation ?? string.Empty).Trim();
        var address = (item.LaboratoryAddress ?? string.Empty).Trim();
        if (location.Length == 0)
        {
            return address;
        }
        if (address.Length == 0)
        {
            return location;
        }
        // The address is tested first, so when each text covers the other, for example the same
        // words in a different order, the address wins.
        if (Covers(address, location))
        {
            return address;
        }
        if (Covers(location, address))
        {
            return location;
        }
        // Neither text covers the other: the address "a b" with the location "b c" gives "a b, b
        // c".
        return address + ", " + location;
    }

    /// <summary>Все слова <paramref name="part"/> встречаются в <paramref name="whole"/>.</summary>
    private static bool Covers(string whole, string part)
    {
        // A text with no letters or digits has no words and so covers nothing; this keeps a
        // punctuation-only location from being dropped silently.
        var partWords = Words(part);
        return partWords.Count > 0 && partWords.IsSubsetOf(Words(whole));
    }

    /// <summary>
    /// Splits on whitespace (a null separator array), keeps only letters and digits of each token,
    /// and lowercases them. For example "Room 14," and "room 14" give the same word set.
    /// </summary>
    private static HashSet<string> Words(string value) => (value ?? string.Empty)
        .Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
        .Select(s => new string(s.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant())
        .Where(w => w.Length > 0)
        .ToHashSet(StringComparer.Ordinal);

    /// <summary>
    /// Shared by all text builders: blank values are skipped and the rest are trimmed, so joins
    /// never produce doubled or dangling separators.
    /// </summary>
    private static void Add(List<string> parts, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }
        parts.Add(value.Trim());
    }
}
