/*
 * Turns an equipment registry workbook exported to Excel into import models. Parse finds the
 * equipment sheet by its normalized name and maps header titles to column indexes with
 * ResolveColumns. It then builds one EquipmentExcelModel per data row, passing cell text through
 * Normalize and the field parsers ParseName, ParseManufacturer, ParseCheck and ParseOwnership.
 * ParseRanges reads the ranges sheet first into lists keyed by row number, and each model takes
 * the list that matches its own number. Problems are added as messages to the out list rather than
 * thrown, and the only shared state is the set of static, read-only regexes and word lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Spreadsheet;
using ExpertModels;

namespace Expert.Services;

/// <summary>
/// Разбор выгрузки реестра оснащённости из книги Excel в модели импорта. Шапка колонок листа
/// оборудования ищется по наименованиям, а не по номерам, чтобы пережить перестановку
/// колонок при следующей выгрузке; ненайденная колонка берётся по номеру по умолчанию.
/// </summary>
public static class EquipmentImportParser
{
    /// <summary>
    /// Worksheet names are compared with these after Normalize, ignoring case under the current
    /// culture.
    /// </summary>
    public const string SheetEquipment = "Оснащенность СИ";
    public const string SheetRanges = "Диапазоны";

    /// <summary>
    /// There are no word boundaries, so a year is also found inside a longer run of digits.
    /// </summary>
    private static readonly Regex YearRe = new(@"(19|20)\d{2}", RegexOptions.Compiled);
    private static readonly Regex SpacesRe = new(@"\s{2,}", RegexOptions.Compiled);
    /// <summary>
    /// Day and month take one or two digits and the year two to four; callers remove spaces first,
    /// so "02. 12. 2025" still matches.
    /// </summary>
    private static readonly Regex DateRe = new(@"(\d{1,2})\.(\d{1,2})\.(\d{2,4})", RegexOptions.Compiled);
    /// <summary>
    /// A slash followed by at least six digits; ParseCheck takes the last such match in the
    /// document line.
    /// </summary>
    private static readonly Regex ArshinRe = new(@"/(\d{6,})", RegexOptions.Compiled);
    /// <summary>
    /// Searched in the whole check text with spaces removed, and only when the document line gave
    /// no identifier.
    /// </summary>
    private static readonly Regex ArshinUrlRe = new(@"results/1-(\d{6,})", RegexOptions.Compiled);
    /// <summary>
    /// The unit decides the scale: a unit starting with "мес" counts months, and any form of the
    /// year word is multiplied by 12, so "2 года" gives 24.
    /// </summary>
    private static readonly Regex MonthsRe = new(@"(\d+)\s*(год|года|лет|мес)",
        RegexOptions.Compiled);
    private static readonly Regex DocNoRe = new(@"№\s*(.+)", RegexOptions.Compiled);
    /// <summary>
    /// Strips a trailing "от dd.mm.yyyy" and everything after it from a document number.
    /// </summary>
    private static readonly Regex DocTailRe = new(@"\s*от\s*\d{1,2}\s*\.\s*\d{1,2}\s*\.\s*\d{2,4}.*$",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);
    /// <summary>
    /// Legal-form words; a leading fragment that contains one of them is treated as part of the
    /// organization, not as a country.
    /// </summary>
    private static readonly HashSet<string> OrgForms = new(StringComparer.CurrentCultureIgnoreCase)
    {
        "ООО", "АО", "ЗАО", "ОАО", "ПАО", "ИП", "НП", "ОДО", "УП", "ФГУП", "ГУП", "ПКФ",
        "НПФ", "НПП", "НПО", "ПТП", "ТД", "Фирма", "Завод", "Компания"
    };
    /// <summary>
    /// Matches "зав" with an optional dot, then the number sign, anywhere in a part; such a part
    /// starts the completeness list.
    /// </summary>
    private static readonly Regex AccessoryNoRe = new(@"\bзав\.?\s*№", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    private static readonly string[] AccessoryWords =
    {
        "Микрофон", "Предусилитель", "Комплект", "Датчик", "Кабель", "Зонд",
        "Измерительный блок", "Фильтр", "Терминал", "Пульт"
    };

    // Индексы колонок листа «Оснащенность СИ» в выгрузке.
    private const int ColNo = 0;
    private const int ColKind = 1;
    private const int ColCharacteristics = 2;
    private const int ColName = 3;
    private const int ColGrsi = 4;
    private const int ColManufacturer = 5;
    private const int ColCommissionedYear = 6;
    private const int ColFactoryNo = 7;
    private const int ColInvNo = 8;
    /// <summary>
    /// Fallback indexes for the far columns, used only when their headers are not found in the
    /// header row.
    /// </summary>
    private const int ColCheck = 97;
    private const int ColOwnership = 98;
    private const int ColInstallLocation = 99;
    private const int ColAdditional = 100;

    // Колонки листа «Диапазоны».
    private const int RangeColNo = 0;
    /// <summary>
    /// The ranges sheet is read by these fixed indexes with no header lookup, and column 1 is not
    /// read.
    /// </summary>
    private const int RangeColParameter = 2;
    private const int RangeColRange = 3;
    private const int RangeColErrorLimit = 4;
    private const int RangeColNote = 5;

    /// <summary>Схлопывает переносы строк и двойные пробелы; пустой текст даёт null.</summary>
    public static string? Normalize(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        // Pipes are turned into spaces as well, so the separators that Lines splits on do not
        // survive inside a normalized value.
        var text = value.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Replace("|", " ");
        // Collapses every run of two or more whitespace characters into one space; text that is
        // empty after trimming returns null.
        text = SpacesRe.Replace(text, " ").Trim();
        return text.Length == 0 ? null : text;
    }

    private static string? Cell(Worksheet sheet, int row, int col)
    {
        // Reads the cell's value, not its displayed text; values that are not text go through
        // ToString.
        var cell = sheet.Cells[row, col].Value;
        if (cell.IsEmpty) return null;
        var text = cell.IsText ? cell.TextValue : cell.ToString();
        return string.IsNullOrWhiteSpace(text) ? null : text;
    }

    /// <summary>Делит ячейку на части по переносам строк и знакам | ; — пустые части
    /// отбрасываются.</summary>
    private static List<string> Lines(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return new List<string>();
        // Splits on CR, LF, pipe and semicolon, normalizes each part and drops parts that become
        // null, so "a;;b" gives two entries.
        return value.Split(new[] { '\r', '\n', '|', ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(Normalize).Where(w => w != null).Cast<string>().ToList();
    }

    /// <summary>Первая дата записи в формате дд.мм.гг или дд.мм.гггг; месяц берётся только
    /// числовым.</summary>
    private static DateTime? ParseDate(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        // Only the first date-shaped match is used, even when the text holds several.
        var match = DateRe.Match(value.Replace(" ", string.Empty));
        if (!match.Success) return null;
        var day = int.Parse(match.Groups[1].Value);
        var month = int.Parse(match.Groups[2].Value);
        var year = int.Parse(match.Groups[3].Value);
        // Two-digit years go into the 2000s, so "02.12.25" becomes 2 December 2025.
        if (year < 100) year += 2000;
        // Impossible dates return null instead of throwing: for 31.02.2025, DaysInMonth gives 28
        // and the result is null. The month check comes first, so DaysInMonth is never called with
        // a bad month.
        return month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month)
            ? null
            : new DateTime(year, month, day);
    }

    private static List<DateTime> AllDates(string? value)
    {
        var result = new List<DateTime>();
        if (string.IsNullOrWhiteSpace(value)) return result;
        // Each match is re-parsed on its own and invalid ones are dropped, so the list keeps the
        // order of the text and holds only real dates.
        foreach (Match match in DateRe.Matches(value.Replace(" ", string.Empty)))
        {
            var date = ParseDate(match.Value);
            if (date != null) result.Add(date.Value);
        }
        return result;
    }

    /// <summary>«Россия, ООО "Название" 2008» → страна, организация, год выпуска.
    /// Год выпуска — последнее совпадение вида 19xx или 20xx в записи.</summary>
    public static (string? Country, string? Name, int? Year) ParseManufacturer(string? raw)
    {
        var text = Normalize(raw);
        if (text == null) return (null, null, null);

        int? year = null;
        var yearMatches = YearRe.Matches(text);
        // The last year-shaped match is taken as the production year.
        if (yearMatches.Count > 0 && int.TryParse(yearMatches[yearMatches.Count - 1].Value, out var y))
            year = y;

        string? country = null;
        var rest = text;
        var comma = text.IndexOf(',');
        // A country is split off only when the text before the first comma looks like one. For
        // «Россия, ООО "Название" 2008», the prefix "Россия" passes and rest becomes « ООО
        // "Название" 2008».
        if (comma > 0 && LooksLikeCountry(text.Substring(0, comma)))
        {
            country = text.Substring(0, comma).Trim();
            rest = text.Substring(comma + 1);
        }
        else
        {
            // Without a comma the first word is tested instead, so in "Германия Фирма X" the word
            // "Германия" becomes the country.
            var space = text.IndexOf(' ');
            if (space > 0 && LooksLikeCountry(text.Substring(0, space)))
            {
                country = text.Substring(0, space).Trim();
                rest = text.Substring(space + 1);
            }
        }

        if (year != null)
        {
            // The last occurrence of the year ends the name, and any text after it is dropped too;
            // a year at position 0 of rest is left in place.
            var at = rest.LastIndexOf(year.Value.ToString(), StringComparison.Ordinal);
            if (at > 0) rest = rest.Substring(0, at);
        }

        // Continuing the example, « ООО "Название" » trims to «ООО "Название"»; quotes stay
        // because only commas, dots and spaces are trimmed.
        var name = Normalize(rest)?.Trim(',', '.', ' ');
        return (country, string.IsNullOrWhiteSpace(name) ? null : name, year);
    }

    /// <summary>
    /// True for one or two words with no quote marks, none of which is a legal form once dots and
    /// commas are trimmed.
    /// </summary>
    private static bool LooksLikeCountry(string value)
    {
        var part = Normalize(value);
        if (part == null) return false;
        if (part.IndexOfAny(new[] { '"', '«', '»' }) >= 0) return false;
        var words = part.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 2 || words.Length == 0) return false;
        return !words.Any(a => OrgForms.Contains(a.Trim('.', ',')));
    }

    /// <summary>Наименование из ячейки: части до программного обеспечения — тип; части с ПО —
    /// программное обеспечение; начиная с части с заводским номером или словом комплектующего
    /// («Микрофон …», «Зонд …») — комплектность.</summary>
    public static (string? Type, string? Software, string? Completeness) ParseName(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return (null, null, null);
        var parts = raw.Split(new[] { '\r', '\n', '|', ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(Normalize).Where(w => w != null).Cast<string>().ToList();
        if (parts.Count == 0) return (null, null, null);

        // The first part that mentions software splits the name: parts before it are the type, and
        // the rest are software up to the first accessory part.
        var software = parts.FindIndex(IsSoftwarePart);
        if (software < 0)
            return (Normalize(string.Join(" ", parts)), null, null);

        // ПО указано в первой же части: тип отделяется по слову «программн».
        if (software == 0)
        {
            var head = parts[0];
            // For "Шумомер X с программным обеспечением Y", at points to "программн", the type
            // becomes "Шумомер X" and the remainder becomes the software part. When the marker is
            // at the start or missing, because the part only begins with "ПО ", the whole text
            // stays the type.
            var at = head.IndexOf("программн", StringComparison.CurrentCultureIgnoreCase);
            if (at <= 0) return (Normalize(string.Join(" ", parts)), null, null);
            var type = TrimPreposition(head.Substring(0, at));
            if (string.IsNullOrWhiteSpace(type)) return (Normalize(string.Join(" ", parts)), null, null);
            var rest = parts.Skip(1).ToList();
            parts = new List<string> { type, head.Substring(at).Trim() };
            parts.AddRange(rest);
            software = 1;
        }

        // For parts such as ["Шумомер X", "ПО Y", "Микрофон Z зав. № 1"], the type is "Шумомер X",
        // the software is "ПО Y" and the completeness is "Микрофон Z зав. № 1".
        var typePart = TrimPreposition(string.Join(" ", parts.Take(software)));
        var tail = parts.Skip(software).ToList();
        var firstAccessory = tail.FindIndex(IsAccessoryPart);
        var softwarePart = firstAccessory < 0 ? tail : tail.Take(firstAccessory).ToList();
        // Once an accessory part is found, every later part goes into completeness, even one that
        // mentions software.
        var accessoryPart = firstAccessory < 0 ? new List<string>() : tail.Skip(firstAccessory).ToList();

        return (Normalize(typePart),
            softwarePart.Count == 0 ? null : Normalize(string.Join(", ", softwarePart)),
            accessoryPart.Count == 0 ? null : Normalize(string.Join(", ", accessoryPart)));
    }

    /// <summary>
    /// The "программн" test ignores case and matches anywhere; the "ПО " test is case-sensitive and
    /// only at the start.
    /// </summary>
    private static bool IsSoftwarePart(string part) =>
        part.Contains("программн", StringComparison.CurrentCultureIgnoreCase) ||
        part.StartsWith("ПО ", StringComparison.Ordinal);

    private static bool IsAccessoryPart(string part)
    {
        if (AccessoryNoRe.IsMatch(part)) return true;
        return AccessoryWords.Any(a => part.StartsWith(a, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Removes a trailing preposition written with either a Cyrillic or a Latin letter, then trims
    /// commas, dots and spaces: "Шумомер X с" becomes "Шумомер X".
    /// </summary>
    private static string? TrimPreposition(string value)
    {
        var text = Normalize(value);
        if (text == null) return null;
        if (text.EndsWith(" с", StringComparison.Ordinal) || text.EndsWith(" c", StringComparison.Ordinal))
            text = text[..^2].TrimEnd();
        return text.Trim(',', '.', ' ');
    }

    public static (string? Document, DateTime? From, DateTime? To, int? IntervalMonths, string? ArshinId)
        ParseCheck(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return (null, null, null, null, null);

        var lines = Lines(raw);
        // The document line is the first part holding a number sign, or else the first part.
        var number = lines.FirstOrDefault(f => f.Contains('№')) ?? lines.FirstOrDefault();
        if (number != null)
        {
            var docNo = DocNoRe.Match(number);
            // Text before the number sign is dropped. "Свидетельство № С-1/123456 от 01.02.2024"
            // becomes "№ С-1/123456" after the date tail is removed, and ArshinRe then takes
            // "123456".
            if (docNo.Success) number = "№ " + Normalize(docNo.Groups[1].Value);
            number = Normalize(DocTailRe.Replace(number, string.Empty));
        }

        // Dates are taken from the whole raw text, not just the document line. The first is the
        // start and the last is the end, and the end is set only when there are at least two.
        var dates = AllDates(raw);
        DateTime? from = dates.Count > 0 ? dates[0] : null;
        DateTime? to = dates.Count > 1 ? dates[^1] : null;
        // Reversed dates are swapped, so the start is never later than the end.
        if (from != null && to != null && to < from) (from, to) = (to, from);

        int? interval = null;
        // The first count-and-unit match anywhere in the raw text decides the interval: "1 год"
        // gives 12 and "6 мес" gives 6.
        var months = MonthsRe.Match(raw);
        if (months.Success && int.TryParse(months.Groups[1].Value, out var count))
            interval = months.Groups[2].Value.StartsWith("мес", StringComparison.Ordinal) ? count : count * 12;

        string? arshin = null;
        if (number != null)
        {
            var ids = ArshinRe.Matches(number);
            if (ids.Count > 0) arshin = ids[ids.Count - 1].Groups[1].Value;
        }
        if (arshin == null)
        {
            var url = ArshinUrlRe.Match(raw.Replace(" ", string.Empty));
            if (url.Success) arshin = url.Groups[1].Value;
        }

        return (number, from, to, interval, arshin);
    }

    /// <summary>«Собственное оборудование согласно Договору № 13 от 02.12.2025.» → форма
    /// владения, вид договора, номер договора и его дата. Форма владения и вид договора
    /// распознаются как самое длинное вхождение из переданных наименований справочников.</summary>
    public static (string? OwnershipTypeName, string? ContractKindName, string? ContractNo,
        DateTime? ContractDate) ParseOwnership(string? raw, IEnumerable<string> ownershipNames,
        IEnumerable<string> contractKindNames)
    {
        var value = Normalize(raw);
        if (value == null) return (null, null, null, null);

        // Each reference list is matched on its own, so the ownership form and the contract kind
        // can both come from the same words of the value.
        var ownership = LongestMatch(value, ownershipNames);
        var contractKind = LongestMatch(value, contractKindNames);

        string? contractNo = null;
        DateTime? contractDate = null;
        var at = value.IndexOf('№');
        if (at >= 0)
        {
            var tail = value.Substring(at + 1).Trim();
            var date = tail.IndexOf(" от ", StringComparison.CurrentCultureIgnoreCase);
            // The number runs up to " от ". For "Договору № 13 от 02.12.2025." the tail is "13 от
            // 02.12.2025.", which gives number "13" and date 2 December 2025.
            contractNo = Normalize(date > 0 ? tail.Substring(0, date) : tail);
            // The date is the first date anywhere after the number sign, even without "от".
            contractDate = ParseDate(tail);
            // На месте номера договора оказалась дата — номер не заполняется.
            if (contractNo != null && contractDate != null && DateRe.Match(contractNo.Replace(" ", string.Empty)).Success)
                contractNo = null;
        }
        return (ownership, contractKind, contractNo, contractDate);
    }

    private static string? LongestMatch(string value, IEnumerable<string> names)
    {
        string? best = null;
        foreach (var name in names)
        {
            var candidate = Normalize(name);
            if (candidate == null) continue;
            // A name counts when it occurs anywhere in the value, ignoring case, so "Собственное
            // оборудование" wins over "Собственное". On equal lengths the first name found is
            // kept, and the result is the normalized name as given in the list.
            if (value.IndexOf(candidate, StringComparison.CurrentCultureIgnoreCase) < 0) continue;
            if (best == null || candidate.Length > best.Length) best = candidate;
        }
        return best;
    }

    /// <summary>Колонки нужных полей ищутся по строке шапки, чтобы перестановка колонок при
    /// новой выгрузке не роняла разбор.</summary>
    private static Dictionary<string, int> ResolveColumns(Worksheet sheet, int headerRow)
    {
        // Для поля допускается несколько вариантов начала заголовка.
        var want = new Dictionary<string, string[]>
        {
            ["No"] = new[] { "№" },
            ["Kind"] = new[] { "тип оборудования" },
            ["Characteristics"] = new[] { "измеряемые характеристики" },
            ["Name"] = new[] { "наименование си", "наименование ио", "наименование во", "наименование" },
            ["Grsi"] = new[] { "регистрационный номер" },
            ["Manufacturer"] = new[] { "изготовитель" },
            ["CommissionedYear"] = new[] { "год ввода" },
            ["FactoryNo"] = new[] { "заводской номер" },
            ["InvNo"] = new[] { "инвентарный номер" },
            ["Check"] = new[] { "поверка", "аттестация" },
            ["Ownership"] = new[] { "собственность", "право собственности" },
            ["InstallLocation"] = new[] { "место установки" },
            ["Additional"] = new[] { "доп" }
        };
        // For each key only the first matching column from the left is kept, and a column is given
        // to at most one key.
        var map = new Dictionary<string, int>();
        var lastCol = sheet.GetUsedRange().RightColumnIndex;
        for (var col = 0; col <= lastCol; col++)
        {
            // Headers are normalized and lowercased before the ordinal prefix test, so
            // "Наименование СИ" matches "наименование си".
            var header = Normalize(Cell(sheet, headerRow, col))?.ToLowerInvariant();
            if (header == null) continue;
            foreach (var (key, needles) in want)
            {
                if (map.ContainsKey(key)) continue;
                if (needles.Any(a => header.StartsWith(a, StringComparison.Ordinal)))
                {
                    map[key] = col;
                    break;
                }
            }
        }
        return map;
    }

    /// <summary>
    /// Returns the column found in the header, or else the fixed default index.
    /// </summary>
    private static int Col(Dictionary<string, int> map, string key, int fallback) =>
        map.TryGetValue(key, out var col) ? col : fallback;

    /// <summary>Читает книгу целиком: оба листа, диапазоны склеиваются с оборудованием по
    /// номеру строки.</summary>
    public static List<ExpertModels.EquipmentExcelModel> Parse(IWorkbook book,
        IEnumerable<string> ownershipNames, IEnumerable<string> contractKindNames,
        out List<string> problems)
    {
        problems = new List<string>();
        var result = new List<ExpertModels.EquipmentExcelModel>();
        // A null name list is treated as empty, so the ownership and contract kind stay null.
        var ownershipDictionary = ownershipNames?.ToList() ?? new List<string>();
        var contractKinds = contractKindNames?.ToList() ?? new List<string>();

        var sheet = book.Worksheets.FirstOrDefault(f =>
            string.Equals(Normalize(f.Name), SheetEquipment, StringComparison.CurrentCultureIgnoreCase));
        if (sheet == null)
        {
            problems.Add($"В книге нет листа «{SheetEquipment}».");
            return result;
        }

        var used = sheet.GetUsedRange();
        // The first row of the used range is taken as the header, and data starts on the row below
        // it.
        var header = used.TopRowIndex;
        var columns = ResolveColumns(sheet, header);
        // The run continues on the default indexes, with only a note added to the problems.
        if (!columns.ContainsKey("Name"))
            problems.Add("На листе оборудования не нашлась колонка наименования, разбор идёт по номерам колонок.");

        // Ranges are read before the rows so that each model can take its list by row number; a
        // missing ranges sheet only adds a problem.
        var rangesByRow = ParseRanges(book, problems);

        for (var r = header + 1; r <= used.BottomRowIndex; r++)
        {
            var noText = Cell(sheet, r, Col(columns, "No", ColNo));
            var nameRaw = Cell(sheet, r, Col(columns, "Name", ColName));
            // A row with neither a number nor a name is skipped and leaves no message.
            if (noText == null && nameRaw == null) continue;

            // SheetRow is one-based, as the sheet shows it, while r is zero-based.
            var model = new ExpertModels.EquipmentExcelModel { SheetRow = r + 1 };
            if (int.TryParse(Normalize(noText), out var no)) model.RowNo = no;

            var (type, software, completeness) = ParseName(nameRaw);
            model.TypeName = type;
            model.SoftwareName = software;
            model.Completeness = completeness;
            model.Kind = Normalize(Cell(sheet, r, Col(columns, "Kind", ColKind)));
            model.ProductCharacteristics = Normalize(Cell(sheet, r, Col(columns, "Characteristics", ColCharacteristics)));
            model.GrsiNo = Normalize(Cell(sheet, r, Col(columns, "Grsi", ColGrsi)));
            model.ManufacturerRaw = Normalize(Cell(sheet, r, Col(columns, "Manufacturer", ColManufacturer)));
            var (country, manufacturer, producedYear) = ParseManufacturer(model.ManufacturerRaw);
            model.ManufacturerCountry = country;
            model.Manufacturer = manufacturer;
            model.ProducedYear = producedYear;
            var commissioned = Normalize(Cell(sheet, r, Col(columns, "CommissionedYear", ColCommissionedYear)));
            if (commissioned != null)
            {
                // The commissioning year is the first year-shaped match in the cell text.
                var year = YearRe.Match(commissioned);
                if (year.Success && int.TryParse(year.Value, out var commissionYear))
                    model.CommissionedYear = commissionYear;
            }
            model.FactoryNo = Normalize(Cell(sheet, r, Col(columns, "FactoryNo", ColFactoryNo)));
            model.InvNo = Normalize(Cell(sheet, r, Col(columns, "InvNo", ColInvNo)));

            // The check and ownership texts are kept as read, line breaks included, because their
            // parsers split them into lines or normalize them themselves.
            model.CheckRaw = Cell(sheet, r, Col(columns, "Check", ColCheck));
            var (checkDocument, checkFrom, checkTo, monthsInterval, arshin) = ParseCheck(model.CheckRaw);
            model.CheckDocument = checkDocument;
            model.CheckFrom = checkFrom;
            model.CheckTo = checkTo;
            model.CheckIntervalMonths = monthsInterval;
            model.ArshinId = arshin;

            model.OwnershipRaw = Cell(sheet, r, Col(columns, "Ownership", ColOwnership));
            var (ownershipName, contractKindName, contractNo, contractDate) =
                ParseOwnership(model.OwnershipRaw, ownershipDictionary, contractKinds);
            model.OwnershipTypeName = ownershipName;
            model.ContractKindName = contractKindName;
            model.ContractNo = contractNo;
            model.ContractDate = contractDate;
            model.InstallLocation = Normalize(Cell(sheet, r, Col(columns, "InstallLocation", ColInstallLocation)));
            model.AdditionalCharacteristics = Normalize(Cell(sheet, r, Col(columns, "Additional", ColAdditional)));

            // Ranges are attached only for a positive row number, and rows that share a number all
            // receive that number's ranges.
            if (model.RowNo > 0 && rangesByRow.TryGetValue(model.RowNo, out var ranges))
                model.Ranges.AddRange(ranges);

            result.Add(model);
        }
        return result;
    }

    private static Dictionary<int, List<ExpertModels.EquipmentRangeExcelModel>> ParseRanges(IWorkbook book,
        List<string> problems)
    {
        var result = new Dictionary<int, List<ExpertModels.EquipmentRangeExcelModel>>();
        var sheet = book.Worksheets.FirstOrDefault(f =>
            string.Equals(Normalize(f.Name), SheetRanges, StringComparison.CurrentCultureIgnoreCase));
        if (sheet == null)
        {
            problems.Add($"В книге нет листа «{SheetRanges}», диапазоны измерений загружены не будут.");
            return result;
        }

        var used = sheet.GetUsedRange();
        // The top used row is skipped as the header.
        for (var r = used.TopRowIndex + 1; r <= used.BottomRowIndex; r++)
        {
            var no = Normalize(Cell(sheet, r, RangeColNo));
            // Rows whose first column is not an integer are ignored.
            if (!int.TryParse(no, out var rowNo)) continue;
            var range = new ExpertModels.EquipmentRangeExcelModel
            {
                RowNo = rowNo,
                ParameterName = Normalize(Cell(sheet, r, RangeColParameter)),
                RangeText = Normalize(Cell(sheet, r, RangeColRange)),
                ErrorLimit = Normalize(Cell(sheet, r, RangeColErrorLimit)),
                Note = Normalize(Cell(sheet, r, RangeColNote))
            };
            // A row needs at least a parameter or a range text; the error limit or a note alone is
            // not enough.
            if (range.ParameterName == null && range.RangeText == null) continue;
            if (!result.TryGetValue(rowNo, out var list))
            {
                list = new List<ExpertModels.EquipmentRangeExcelModel>();
                result[rowNo] = list;
            }
            list.Add(range);
        }
        return result;
    }
}
