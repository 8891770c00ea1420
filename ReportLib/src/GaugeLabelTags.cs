using System.Text.RegularExpressions;
using ExpertModels.Laboratory;

namespace ReportLib;

/// <summary>
/// Подстановка тегов бланка бирок. Бирки печатаются рядами, у каждого места в ряду свои теги с префиксом b{n}_.
/// Места ряда, для которых приборов не хватило, помечаются к удалению.
/// </summary>
public static class GaugeLabelTags
{
    private const string DateFormat = "dd.MM.yyyy";
    /// <summary>
    /// Теги бирки по порядку: суффикс, описание и значение для прибора.
    /// </summary>
    private static readonly (string Suffix, string Description, Func<Item, string> Get)[] Fields =
    [
        ("name", "Наименование по классификатору, с маркой", s => s.Name?.Trim()),
        ("maker", "Изготовитель", s => s.Manufacturer?.Trim()),
        ("factory", "Заводской номер", s => s.FactoryNo?.Trim()),
        ("inv", "Инвентарный номер", s => s.InvNo?.Trim()),
        ("tag", "Обозначение в макете", s => s.Tag?.Trim()),
        ("control", "Вид контроля в родительном падеже: поверки, аттестации, калибровки", s => ControlOf(s.ControlType)),
        ("check", "Дата поверки или аттестации; прочерк, если контроль не требуется", s => DateOf(s, s.CheckStart)),
        ("next", "Дата следующей поверки или аттестации; прочерк, если контроль не требуется", s => DateOf(s, s.CheckExpired))
    ];
    /// <summary>
    /// Номер места в ряду, b3_name относится к третьему месту ряда.
    /// </summary>
    private static readonly Regex PositionRe = new(@"^b(\d+)_", RegexOptions.Compiled);

    /// <summary>
    /// Суффиксы тегов бирки с описаниями.
    /// </summary>
    public static IReadOnlyList<(string Suffix, string Description)> Catalogue => Fields.Select(s => (s.Suffix, s.Description)).ToList();

    /// <summary>
    /// Число бирок в ряду бланка по наибольшему номеру места в тегах, 0, если тегов мест нет.
    /// </summary>
    public static int PerRow(IReadOnlyCollection<string> declaredTags) => (declaredTags ?? []).Select(s => PositionRe.Match(s)).Where(w => w.Success)
        .Select(s => int.Parse(s.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max();

    /// <summary>
    /// Тег места, <see langword="true"/> для b1_name и подобных.
    /// </summary>
    public static bool IsPlaceTag(string tag) => tag != null && PositionRe.IsMatch(tag);

    /// <summary>
    /// Проверка геометрии бланка: в каждой ячейке теги одного места, у каждого места одна ячейка, места идут с единицы без пропусков.
    /// </summary>
    /// <returns>Число мест бланка.</returns>
    public static int CheckPlaces(IReadOnlyList<IReadOnlyList<string>> cells)
    {
        // Each cell becomes its distinct place numbers in ascending order. Cells with no place
        // tags are left out, so they never count as a place.
        List<List<int>> places = (cells ?? [])
            .Select(s => s.Where(IsPlaceTag).Select(PlaceOf).Distinct().OrderBy(o => o).ToList())
            .Where(w => w.Count > 0).ToList();
        // Tags of different places in one cell would print several labels in one box.
        List<int> sharing = places.FirstOrDefault(f => f.Count > 1);
        if (sharing != null)
        {
            throw new DocxTemplateException("В бланке бирок в одной ячейке стоят теги разных мест: " + Places(sharing) + ". У каждой бирки своя ячейка.");
        }

        // Every remaining cell now holds exactly one place, so its first entry is that place.
        List<int> numbers = places.Select(s => s[0]).ToList();
        if (numbers.Count == 0)
        {
            throw new DocxTemplateException("В бланке бирок нет ни одного тега бирки. Ожидаются теги с номером места в ряду: b1_name, b1_inv, b2_name и так далее.");
        }

        List<int> doubled = numbers.GroupBy(g => g).Where(w => w.Count() > 1).Select(s => s.Key).ToList();
        // Чтобы не пропечатать бирки места дважды.
        if (doubled.Count > 0)
        {
            throw new DocxTemplateException("В бланке бирок место " + Places(doubled) + " стоит в нескольких ячейках: бирки этого места напечатались бы дважды. Места нумеруются по порядку с b1_, у каждой ячейки свой номер.");
        }

        // For example, places 1 and 3 give max 3 and report b2_ as missed.
        int max = numbers.Max();
        List<int> missed = Enumerable.Range(1, max).Except(numbers).ToList();
        if (missed.Count > 0)
        {
            throw new DocxTemplateException($"В бланке бирок нет места {Places(missed)}, а место b{max}_ есть: бирки пропущенного места " +
                "потерялись бы. Места нумеруются по порядку с b1_, без пропусков.");
        }

        // With no duplicates and no gaps, the highest number equals the number of places.
        return max;

        string Places(IEnumerable<int> numbers) => string.Join(", ", numbers.Select(s => $"b{s}_"));
    }

    private static int PlaceOf(string tag) => int.Parse(PositionRe.Match(tag).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Общие теги бланка, без тегов мест.
    /// </summary>
    public static Dictionary<string, string> Build(Source source)
    {
        ArgumentNullException.ThrowIfNull(source);

        return new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["l_name"] = source.LaboratoryName,
            ["l_address"] = source.LaboratoryAddress,
            ["printed_on"] = source.PrintedOn.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// Строки рядов бланка. Число бирок в ряду берется из тегов мест.
    /// </summary>
    public static IReadOnlyList<IReadOnlyDictionary<string, string>> BuildRows(Source source, IReadOnlyCollection<string> declaredTags)
    {
        ArgumentNullException.ThrowIfNull(source);

        // This overload takes the row width from PerRow alone. It does not run CheckPlaces, so a
        // template with gaps is accepted here.
        int perRow = PerRow(declaredTags);
        if (perRow == 0)
        {
            throw new DocxTemplateException("В бланке бирок нет ни одного тега бирки. Ожидаются теги с номером места в ряду: b1_name, b1_inv, b2_name и так далее.");
        }

        return BuildRows(source, perRow);
    }

    /// <summary>
    /// Бирки по рядам. Теги места, для которого прибора не хватило, получают значение #DELETE#.
    /// </summary>
    public static IReadOnlyList<IReadOnlyDictionary<string, string>> BuildRows(Source source, int perRow)
    {
        ArgumentNullException.ThrowIfNull(source);
        // At least one place per row is required, or the row loop would never advance.
        ArgumentOutOfRangeException.ThrowIfLessThan(perRow, 1);

        IReadOnlyList<Item> items = source.Items ?? [];
        // An empty selection is an error rather than a document with no rows.
        if (items.Count == 0)
        {
            throw new DocxTemplateException("Не выбрано ни одного прибора, печатать бирки не на что.");
        }

        List<IReadOnlyDictionary<string, string>> rows = [];
        // Each row takes the next perRow items. For example, 5 items and perRow 3 give 2 rows, and
        // in the second row place 3 is left without an item.
        for (int first = 0; first < items.Count; first += perRow)
        {
            Dictionary<string, string> values = new(StringComparer.Ordinal);
            for (int slot = 1; slot <= perRow; slot++)
            {
                int index = first + slot - 1;
                Item item = index < items.Count ? items[index] : null;
                foreach ((string suffix, _, Func<Item, string> get) in Fields)
                {
                    // Every tag of an empty place gets the delete marker. A filled place never
                    // gets null: missing values become empty strings.
                    values[$"b{slot}_{suffix}"] = item is null ? "#DELETE#" : get(item) ?? string.Empty;
                }
            }
            rows.Add(values);
        }
        return rows;
    }

    /// <summary>
    /// A null kind and NotRequired both fall through to the generic "контроля".
    /// </summary>
    private static string ControlOf(MetrologicalControlKind? kind) => kind switch
    {
        MetrologicalControlKind.Поверка => "поверки",
        MetrologicalControlKind.Аттестация => "аттестации",
        MetrologicalControlKind.Калибровка => "калибровки",
        _ => "контроля"
    };

    /// <summary>
    /// Дата в формате бирки, <see langword="null"/> без даты.
    /// </summary>
    private static string Date(DateTime? value) => value?.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Прочерк, если контроль не требуется, иначе дата.
    /// </summary>
    private static string DateOf(Item item, DateTime? value) => item.ControlType == MetrologicalControlKind.НеТребуется ? "—" : Date(value);

    public class Source
    {
        public string LaboratoryName { get; set; }
        public string LaboratoryAddress { get; set; }
        public DateTime PrintedOn { get; set; }
        public IReadOnlyList<Item> Items { get; set; } = [];
    }

    /// <summary>
    /// Прибор бирки. Поля, которых нет у прибора, <see langword="null"/>.
    /// </summary>
    public class Item
    {
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string FactoryNo { get; set; }
        public string InvNo { get; set; }
        public string Tag { get; set; }
        public MetrologicalControlKind? ControlType { get; set; }
        /// <summary>
        /// Дата поверки или аттестации.
        /// </summary>
        public DateTime? CheckStart { get; set; }
        public DateTime? CheckExpired { get; set; }
    }
}
