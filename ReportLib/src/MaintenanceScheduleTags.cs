using ExpertModels.Laboratory;

namespace ReportLib;

/// <summary>
/// Рендер «Графика проведения ежедневного/ежемесячного/полугодового контроля
/// основных средств измерений» (F_5.40). Форма: точное наименование СИ, дата
/// или «ежедневно», знак поверителя, а сверху — период, дата печати графика,
/// лаборатория, юридический адрес и два блока подписей.
///
/// Поля шапки становятся тегами <c>{s_*}</c> (<see cref="Build"/>), а три
/// таблицы разделов — блоками строк siRows, ioRows и voRows.
/// </summary>
public static class MaintenanceScheduleTags
{
    private const string DateFormat = "dd.MM.yyyy";

    /// <summary>Разделы графика в порядке печати: СИ, И.о., В.о.</summary>
    public static readonly IReadOnlyList<(GaugeKind Kind, string Prefix)> Sections =
    [
        (GaugeKind.СИ, "si"),
        (GaugeKind.ИО, "io"),
        (GaugeKind.ВО, "vo"),
    ];

    /// <summary>Поля строки блока: «siRows», «ioRows» и «voRows».</summary>
    private static readonly string[] RowFields =
    [
        "no",
        "name",
        "procedure",
        "frequency",
        "date",
        "mark",
    ];

    /// <summary>Всё, что нужно для заполнения формы, уже подготовленное к печати.</summary>
    public class Source
    {
        /// <summary>Начало периода графика.</summary>
        public DateTime PeriodFrom { get; set; }
        /// <summary>Конец периода графика.</summary>
        public DateTime PeriodTo { get; set; }
        /// <summary>Контрольная дата первой строки.</summary>
        public DateTime FirstDate { get; set; }
        /// <summary>Дата печати документа.</summary>
        public DateTime PrintedOn { get; set; }
        /// <summary>Полное наименование лаборатории из настроек печати.</summary>
        public string? LaboratoryName { get; set; }
        /// <summary>Юридический адрес по настройкам печати, если он указан.</summary>
        public string? LaboratoryAddressName { get; set; }
        /// <summary>ФИО руководителя.</summary>
        public string? HeadName { get; set; }
        /// <summary>Должность руководителя.</summary>
        public string? HeadPosition { get; set; }
        /// <summary>ФИО поверителя.</summary>
        public string? MetrologistName { get; set; }
        /// <summary>Должность поверителя.</summary>
        public string? MetrologistPosition { get; set; }
        /// <summary>Подлежащие плановому контролю СИ со ссылкой на методику.</summary>
        public IReadOnlyList<Item> Items { get; set; } = [];
    }

    /// <summary>Один объект графика: СИ, И.о. или В.о.</summary>
    public class Item
    {
        /// <summary>Id в Datebase — для склейки соседних строк одного СИ в одну ячейку.</summary>
        public int GaugeId { get; set; }
        /// <summary>Вид объекта: определяет раздел — СИ / И.о. / В.о.</summary>
        public GaugeKind Kind { get; set; }
        /// <summary>Наименование объекта.</summary>
        public string? Name { get; set; }
        /// <summary>Заводской № — вторая строка ячейки наименования.</summary>
        public string? FactoryNo { get; set; }
        /// <summary>Инв. № — вторая строка ячейки наименования.</summary>
        public string? InvNo { get; set; }
        /// <summary>Обозначение методики поверки/калибровки.</summary>
        public string? Procedure { get; set; }
        /// <summary>Вид планового контроля; выводится, если периодичность не заполнена.</summary>
        public string? MaintenanceKindName { get; set; }
        /// <summary>Периодичность плановой проверки; <c>null</c> — не заполнена.</summary>
        public int? PeriodDays { get; set; }
    }

    /// <summary>
    /// Значения тегов шапки и три блока строк. Разделы без соответствующих
    /// строк в источнике получают маркер <c>#DELETE#</c> на ячейке заголовка и
    /// блока.
    /// <para/>
    /// Если <paramref name="declared"/> задан (набор имён тегов Word-макета),
    /// маркер проставляется только на те разделы, для которых тег в макете
    /// объявлен: в макете без блоков ioRows/voRows маркер записал бы
    /// «#DELETE#» опечаткой.
    /// </summary>
    public static (IReadOnlyDictionary<string, string> Simple, IReadOnlyList<IReadOnlyList<IReadOnlyDictionary<string, string>>> Blocks) Build(
        Source source,
        IReadOnlyCollection<string>? declared = null)
    {
        // Only source is checked; a null Items list is treated as empty below, and null header
        // strings go into the dictionary as they are.
        ArgumentNullException.ThrowIfNull(source);

        // Ordinal keys, because tag names are matched exactly as written in the template.
        var simple = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["s_period_from"] = Date(source.PeriodFrom),
            ["s_period_to"] = Date(source.PeriodTo),
            ["s_year"] = YearText(source.PeriodFrom, source.PeriodTo),
            ["s_printed_on"] = Date(source.PrintedOn),
            ["s_lab"] = source.LaboratoryName,
            ["s_address_name"] = source.LaboratoryAddressName,
            ["s_head_name"] = source.HeadName,
            ["s_head_position"] = source.HeadPosition,
            ["s_metrologist_name"] = source.MetrologistName,
            ["s_metrologist_position"] = source.MetrologistPosition,
        };

        var blocks = new List<IReadOnlyList<IReadOnlyDictionary<string, string>>>();

        // The counter sits outside the section loop, so numbering carries on across СИ, И.о. and
        // В.о. instead of restarting in each section.
        var no = 0;
        foreach (var (kind, prefix) in Sections)
        {
            var rows = new List<IReadOnlyDictionary<string, string>>();
            Item? previous = null;
            // Items keep their source order, so only adjacent entries with the same GaugeId merge
            // into one numbered object.
            foreach (var item in (source.Items ?? []).Where(i => i.Kind == kind))
            {
                var dates = PlanDates(source.FirstDate, source.PeriodFrom, source.PeriodTo, item.PeriodDays);
                // An item whose first cycle falls after the period gets no row and does not become
                // previous, so it neither breaks nor starts a merge.
                if (dates.Count == 0)
                {
                    continue;
                }

                // СИ с одним датированным циклом остаётся одной строкой;
                // несколько циклов дают столько отдельных строк ведомости.
                var continued = previous != null
                    && item.GaugeId > 0
                    && previous.GaugeId == item.GaugeId;
                if (!continued)
                {
                    no++;
                }

                for (var j = 0; j < dates.Count; j++)
                {
                    // Only the first date row of a new object shows its number and name. The first
                    // row of each item shows its procedure and frequency. All other rows carry
                    // #MERGEUP# so the cells merge upward.
                    rows.Add(Row(prefix, no, item, dates[j], showGauge: j == 0 && !continued, showKind: j == 0));
                }

                previous = item;
            }

            if (rows.Count > 0)
            {
                // A filled section sets the header tag to an empty string, so the header row
                // prints without text and stays in the document.
                simple[$"{prefix}_section"] = string.Empty;
                blocks.Add(rows);
                continue;
            }

            // With no declared set, every empty section is marked. With one, only sections that
            // have at least one "prefix_" tag in the layout are marked.
            if (declared == null || declared.Any(a => a.StartsWith($"{prefix}_", StringComparison.Ordinal)))
            {
                simple[$"{prefix}_section"] = "#DELETE#";
                // The placeholder block is a single row with every field set to #DELETE#, so the
                // block row is removed along with the header.
                blocks.Add([
                    RowFields.ToDictionary(f => $"{prefix}_{f}", _ => "#DELETE#", StringComparer.Ordinal)]);
            }
        }

        return (simple, blocks);
    }

    /// <summary>
    /// Контрольные даты графика для одного объекта в периоде на выборку:
    /// первый плановый день (<paramref name="first"/>), затем кратный шаг до
    /// конца периода. Для 28..31/84..92/180..184/360..366 дней шаг считается
    /// в месяцах (1/3/6/12), для прочих значений от 7 дней — в днях.
    /// Дата на выходной переносится на предыдущую пятницу, а если та раньше
    /// начала периода — на следующий понедельник. Периодичность не
    /// заполнена или меньше 7 дней — одна строка без даты; пустой список —
    /// первый цикл выходит за период.
    /// </summary>
    public static IReadOnlyList<DateTime?> PlanDates(DateTime first, DateTime periodFrom, DateTime periodTo, int? periodDays)
    {
        // A missing period or one under 7 days gives no step. The object still gets exactly one
        // undated row.
        var step = StepOf(periodDays);
        if (step == null)
        {
            // Проверок с датами нет, но объект остаётся в таблице одной
            // строкой без даты.
            return [null];
        }

        // Time parts are dropped so that comparing with periodTo is by day only.
        first = first.Date;
        periodFrom = periodFrom.Date;
        periodTo = periodTo.Date;

        var dates = new List<DateTime?>();
        for (var i = 0; ; i++)
        {
            // Each date is computed from first, not from the previous date, so month steps do not
            // drift. For example, first = 31 Jan with a 1-month step gives 28/29 Feb, then 31 Mar.
            var basic = step.Value.Months > 0
                ? first.AddMonths(i * step.Value.Months)
                : first.AddDays(i * step.Value.GraphMonthDays);
            // The loop stops at the first plan date after periodTo. The weekend shift is applied
            // after this check, so it does not affect the stop condition.
            if (basic > periodTo)
            {
                break;
            }

            dates.Add(new DateTime?(WorkingDay(basic, periodFrom)));
        }

        return dates;
    }

    /// <summary>
    /// Шаг цикла в месяцах или в днях: меньше 7 дней или не заполнено — шага
    /// нет; 28..31 → 1 месяц, 84..92 → 3 месяца, 180..184 → 6 месяцев,
    /// 360..366 → 1 год; прочие значения — шаг в днях.
    /// </summary>
    private static (int Months, int GraphMonthDays)? StepOf(int? periodDays) => periodDays switch
    {
        null or < 7 => null,
        >= 7 and < 28 => (0, periodDays.Value),
        >= 28 and <= 31 => (1, 0),
        >= 84 and <= 92 => (3, 0),
        >= 180 and <= 184 => (6, 0),
        >= 360 and <= 366 => (12, 0),
        _ => (0, periodDays.Value),
    };

    /// <summary>Контрольная дата переносится с выходного на предыдущую пятницу, а если она раньше периода — на понедельник.</summary>
    private static DateTime WorkingDay(DateTime date, DateTime periodFrom)
    {
        var adjusted = date.DayOfWeek switch
        {
            DayOfWeek.Saturday => date.AddDays(-1),
            DayOfWeek.Sunday => date.AddDays(-2),
            _ => date,
        };
        // A date shifted to Friday is kept only if it is still inside the period.
        if (adjusted >= periodFrom)
        {
            return adjusted;
        }

        // Otherwise it moves forward to Monday. For example, Saturday 3 Jan with periodFrom 3 Jan
        // gives 5 Jan, and Sunday gives the next day.
        return date.DayOfWeek == DayOfWeek.Saturday ? date.AddDays(2) : date.AddDays(1);
    }

    /// <summary>Одна строка блока: номер и имя СИ склеиваются «#MERGEUP#» на одну ячейку, методика и частота тоже.</summary>
    private static IReadOnlyDictionary<string, string> Row(string prefix, int no, Item item, DateTime? date, bool showGauge, bool showKind)
    {
        var row = new Dictionary<string, string>(StringComparer.Ordinal);
        var no_key = $"{prefix}_no";
        // Invariant culture, so the number never picks up separators from the current culture.
        row[no_key] = showGauge ? no.ToString(System.Globalization.CultureInfo.InvariantCulture) : "#MERGEUP#";
        var name_key = $"{prefix}_name";
        row[name_key] = showGauge ? (NameText(item) ?? string.Empty) : "#MERGEUP#";
        var procedure_key = $"{prefix}_procedure";
        // Procedure can be null here, and a null value is stored as the tag value.
        row[procedure_key] = showKind ? item.Procedure?.Trim() : "#MERGEUP#";
        var frequency_key = $"{prefix}_frequency";
        row[frequency_key] = showKind ? FrequencyText(item) : "#MERGEUP#";
        var date_key = $"{prefix}_date";
        // Rows without a date show the periodicity as text instead, for example "каждые 3 дня" or
        // "ежедневно".
        row[date_key] = date != null ? Date(date.Value) : NoDateText(item.PeriodDays);
        var mark_key = $"{prefix}_mark";
        // The mark column is left empty for the verifier to sign by hand.
        row[mark_key] = string.Empty;
        return row;
    }

    private static string? NameText(Item item)
    {
        var lines = new List<string>();
        if (!string.IsNullOrWhiteSpace(item.Name))
        {
            lines.Add(item.Name.Trim());
        }

        var numbers = new List<string>();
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
            lines.Add(string.Join(", ", numbers));
        }

        // «\r\n» — перенос строки внутри ячейки таблицы в OOXML.
        return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Частота строки графика: 1/7 дней — каждый день/неделя, значения
    /// 28..31/84..92/180..184/360..366 — месяц/три месяца/полгода/год,
    /// прочие — число дней. Периодичность не заполнена — вид планового
    /// контроля.
    /// </summary>
    public static string FrequencyText(Item item)
    {
        // 1 and 7 are matched before StepOf, because StepOf returns no step for 1. Values from 2
        // to 6 fall to the day-count text, for example "1 раз в 5 дней".
        return item.PeriodDays switch
        {
            1 => "1 раз в день",
            7 => "1 раз в неделю",
            > 0 => StepOf(item.PeriodDays) switch
            {
                (1, _) => "1 раз в месяц",
                (3, _) => "1 раз в три месяца",
                (6, _) => "1 раз в 6 месяцев",
                (12, _) => "1 раз в год",
                _ => $"1 раз в {item.PeriodDays} {Plural(item.PeriodDays!.Value, "день", "дня", "дней")}",
            },
            _ => item.MaintenanceKindName?.Trim(),
        };
    }

    /// <summary>Текст строки без проверок за период: «ежедневно» или «каждые N дней».</summary>
    private static string NoDateText(int? periodDays) => periodDays switch
    {
        > 1 => $"каждые {periodDays} {Plural(periodDays.Value, "день", "дня", "дней")}",
        1 => "ежедневно",
        _ => string.Empty,
    };

    /// <summary>Год графика: «гггг» или «гггг–гггг», если период захватывает два года.</summary>
    private static string YearText(DateTime from, DateTime to)
    {
        // Uses an en dash, for example "2025–2026" for a period that crosses the new year.
        return from.Year != to.Year
            ? $"{from.Year}–{to.Year}"
            : from.Year.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string Date(DateTime value) => value.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>Русская множественная форма по числу.</summary>
    private static string Plural(int n, string one, string few, string many)
    {
        // 11–14 always take the "many" form, so 12 gives "дней" while 21 gives "день" and 23 gives
        // "дня".
        var teens = n % 100;
        if (teens is >= 11 and <= 14)
        {
            return many;
        }

        return (n % 10) switch
        {
            1 => one,
            >= 2 and <= 4 => few,
            _ => many,
        };
    }
}
