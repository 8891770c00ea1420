/*
 * Turns a gauge card (the gauge, its type, ownership, state, ranges, conditions and checks) into
 * text values keyed by template tag name. Build fills the flat tags and the numbered row tags such
 * as range1_param, checking them against the tags the template declares. BuildRowSets produces
 * growing tables: one list of row dictionaries per declared prefix group. Rows expands the
 * catalogue's N tags to the card's row counts, runs both builders with that tag list and pairs
 * each catalogue entry with a value for export. The static field delegates define each row's field
 * suffixes and texts, and all three paths share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ArshinLib;
using ExpertModels.Laboratory;

namespace ReportLib
{
    /// <summary>
    /// Имена и значения меток карточки прибора.
    /// Нумерованные метки строк имеют вид <c>range1_param</c>, <c>check1_document</c>.
    /// </summary>
    public static class GaugeCardTags
    {
        /// <summary>Карточка - исходные данные для печати.</summary>
        public class Source
        {
            /// <summary>Прибор.</summary>
            public GaugeModel Gauge { get; set; }

            /// <summary>Тип прибора.</summary>
            public GaugeTypeModel Type { get; set; }

            /// <summary>Текущее владение. Может быть <see langword="null"/>.</summary>
            public GaugeOwnerModel Owner { get; set; }

            /// <summary>Действующее состояние на дату. Может быть <see langword="null"/>.</summary>
            public GaugeStateModel State { get; set; }

            /// <summary>Дата поступления.</summary>
            public DateTime? ReceivedOn { get; set; }

            /// <summary>Дата ввода в эксплуатацию.</summary>
            public DateTime? CommissionedOn { get; set; }

            /// <summary>Наименование лаборатории из выбранных реквизитов.</summary>
            public string LaboratoryName { get; set; }

            /// <summary>На какую дату печатается карточка.</summary>
            public DateTime PrintedOn { get; set; }

            /// <summary>Диапазоны измерений. Нумерованные метки строятся по количеству строк.</summary>
            public IReadOnlyList<GaugeRangeModel> Ranges { get; set; } = Array.Empty<GaugeRangeModel>();

            /// <summary>Условия. Условия хранения и условия эксплуатации печатаются в разные наборы меток.</summary>
            public IReadOnlyList<GaugeConditionModel> Conditions { get; set; } = Array.Empty<GaugeConditionModel>();

            /// <summary>Поверки. Действующее свидетельство ищется по датам.</summary>
            public IReadOnlyList<GaugesCheckModel> Checks { get; set; } = Array.Empty<GaugesCheckModel>();
        }

        /// <summary>
        /// Matches numbered row tags only: a group word directly followed by digits and an
        /// underscore. check_document and checks_no do not match because no digits follow the group
        /// word. ranges_no does not match because "s" is not a digit. Group 1 is the prefix and
        /// group 2 the row number, so range12_unit yields "range" and 12.
        /// </summary>
        private static readonly Regex NumberedRe = new Regex(@"^(range|cond|store|oper|check)(\d+)_", RegexOptions.Compiled);
        /// <summary>
        /// Dates print as two-digit day, two-digit month and four-digit year, separated by dots,
        /// with the invariant culture.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy";

        /// <summary>
        /// Значения всех меток с разворотом блоков таблиц.
        /// Каждый набор строк - растущая таблица: число строк задаётся самой карточкой,
        /// то есть числом диапазонов, условий и поверок.
        /// <para>
        /// Хранение и эксплуатация печатаются в одной таблице рядом. При расхождении числа строк
        /// таблица добивается пустыми строками до числа самой длинной.
        /// </para>
        /// </summary>
        public static IReadOnlyList<IReadOnlyList<IReadOnlyDictionary<string, string>>> BuildRowSets(
            Source source,
            IReadOnlyCollection<string> declaredTags)
        {
            // A null tag list is treated as empty, so no table is built and the result is an empty
            // list.
            ArgumentNullException.ThrowIfNull(source);
            var declared = declaredTags ?? Array.Empty<string>();
            var sets = new List<IReadOnlyList<IReadOnlyDictionary<string, string>>>();

            // A table is produced only when the template declares at least one tag of its prefix.
            // Sets are added in a fixed order: ranges, conds, checks, then the combined
            // stores/opers table.
            if (declared.Any(c => c.StartsWith("ranges_", StringComparison.Ordinal)))
            {
                // Row builds an ordinary Dictionary behind an IReadOnlyDictionary, so the cast
                // succeeds and the grsi and interval columns can be added below.
                var rows = (source.Ranges ?? Array.Empty<GaugeRangeModel>())
                    .Select((s, i) => (Dictionary<string, string>)Row("ranges", s, i, RangeFields)).ToList();
                // A card with no ranges still gets one row of empty strings with an empty number,
                // so the template table keeps a single blank line.
                if (rows.Count == 0) rows.Add(Empty<GaugeRangeModel>("ranges", RangeFields));
                for (var i = 0; i < rows.Count; i++)
                {
                    // The registry number and interval are type-level values, printed once in the
                    // first row and left empty below. With 3 ranges, row 1 gets the number and
                    // rows 2 and 3 get empty strings.
                    rows[i]["ranges_grsi"] = i == 0 ? source.Type?.GrsiNo : string.Empty;
                    rows[i]["ranges_interval"] = i == 0 ? IntervalText(source.Type) : string.Empty;
                }
                sets.Add(rows.Cast<IReadOnlyDictionary<string, string>>().ToList());
            }

            // Conditions of both kinds go into the conds table in list order. The checks table is
            // the full check list, not only the check in force.
            CondSet("conds", source.Conditions, ConditionFields, declared, sets);
            CondSet("checks", source.Checks, CheckFields, declared, sets);

            // Storage and operation conditions share one table side by side, so a single row set
            // is produced when either prefix is declared.
            if (declared.Any(c => c.StartsWith("stores_", StringComparison.Ordinal)) ||
                declared.Any(c => c.StartsWith("opers_", StringComparison.Ordinal)))
            {
                // Sides returns an empty list for a prefix the template does not declare, so that
                // side's columns become blanks while the row count follows the other side.
                var stores = Sides(source, GaugeConditionKind.Хранение, "stores", declared);
                var opers = Sides(source, GaugeConditionKind.Эксплуатация, "opers", declared);
                // The table is as long as the longer side, with at least one row. With 3 storage
                // and 1 operation conditions there are 3 rows, and rows 2 and 3 get empty
                // operation fields and an empty opers_no.
                var count = Math.Max(Math.Max(stores.Count, opers.Count), 1);
                var rows = new List<IReadOnlyDictionary<string, string>>();
                for (var i = 0; i < count; i++)
                {
                    // Each side is numbered on its own, so a padding row shows no number for the
                    // shorter side.
                    var row = new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["stores_no"] = SideNumber(i, stores.Count),
                        ["opers_no"] = SideNumber(i, opers.Count),
                    };
                    // Put with null writes empty strings for every SideFields key, so padding
                    // cells exist in the dictionary rather than being absent.
                    Put(row, "stores", i < stores.Count ? stores[i] : null, SideFields);
                    Put(row, "opers", i < opers.Count ? opers[i] : null, SideFields);
                    rows.Add(row);
                }
                sets.Add(rows);
            }

            return sets;
        }

        /// <summary>
        /// Returns the 1-based row number while the index is within that side's count, otherwise an
        /// empty string. For example, index 2 with count 1 gives "".
        /// </summary>
        internal static string SideNumber(int index, int count) =>
            index < count ? (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;

        /// <summary>
        /// Filters conditions by kind, keeping list order. A null condition list and an undeclared
        /// prefix both give an empty list.
        /// </summary>
        private static List<GaugeConditionModel> Sides(Source source, GaugeConditionKind kind, string prefix, IReadOnlyCollection<string> declared) =>
            declared.Any(c => c.StartsWith(prefix + "_", StringComparison.Ordinal))
                ? source.Conditions?.Where(w => w.ConditionKind == kind).ToList() ?? new List<GaugeConditionModel>()
                : new List<GaugeConditionModel>();

        /// <summary>
        /// Builds one growing table for a simple prefix. It does nothing when no prefix tag is
        /// declared, adds one blank row when the source list is null or empty, and otherwise adds
        /// one numbered row per item.
        /// </summary>
        private static void CondSet<TRow>(string prefix, IReadOnlyList<TRow> rows,
            Action<TRow, Action<string, string>> fields, IReadOnlyCollection<string> declared,
            List<IReadOnlyList<IReadOnlyDictionary<string, string>>> sets)
            where TRow : class, new()
        {
            if (!declared.Any(c => c.StartsWith(prefix + "_", StringComparison.Ordinal))) return;
            if (rows == null || rows.Count == 0)
            {
                sets.Add(new[] { Empty<TRow>(prefix, fields) });
                return;
            }
            // Numbering comes from the position in the list, so the first item is "1".
            sets.Add(rows.Select((s, i) => Row(prefix, s, i, fields)).ToList());
        }

        /// <summary>
        /// Writes one row's fields under prefix + "_" + field keys. A null value still yields every
        /// key, with empty text.
        /// </summary>
        private static void Put<TRow>(Dictionary<string, string> row, string prefix, TRow value, Action<TRow, Action<string, string>> fields)
            where TRow : class, new()
        {
            if (value == null)
            {
                // A fresh TRow is passed only to run the field delegate and learn its field names.
                // The values it reads are discarded, which is why TRow must have a parameterless
                // constructor.
                fields(new TRow(), (field, _) => row[prefix + "_" + field] = string.Empty);
                return;
            }
            fields(value, (field, text) => row[prefix + "_" + field] = text);
        }

        /// <summary>
        /// Blank row for an empty table: the number and every field are empty strings, with keys
        /// matching those of a filled row.
        /// </summary>
        private static Dictionary<string, string> Empty<TRow>(string prefix, Action<TRow, Action<string, string>> fields) where TRow : class, new()
        {
            var row = new Dictionary<string, string>(StringComparer.Ordinal) { [prefix + "_no"] = string.Empty };
            Put(row, prefix, default(TRow), fields);
            return row;
        }

        /// <summary>
        /// Filled row for a growing table: number index + 1 plus every field the delegate emits.
        /// The value's text is passed through unchanged, nulls included.
        /// </summary>
        private static IReadOnlyDictionary<string, string> Row<TRow>(string prefix, TRow value, int index, Action<TRow, Action<string, string>> fields)
        {
            var row = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [prefix + "_no"] = (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
            fields(value, (field, text) => row[prefix + "_" + field] = text);
            return row;
        }

        /// <summary>Строки каталога для выгрузки меток.</summary>
        public static List<TagsWorkbook.Row> Rows(Source source, IReadOnlyCollection<string> templateTags = null)
        {
            // Build runs inside this method, so a card without a Gauge throws here too.
            ArgumentNullException.ThrowIfNull(source);
            // Number of copies each N tag expands into: the card's row count for that group, but
            // never less than one. With no checks, checkN_document still becomes check1_document.
            // With 3 storage conditions, storeN_param becomes store1_param through store3_param.
            var groupSizes = new Dictionary<string, int>(StringComparer.Ordinal)
            {
                ["range"] = Math.Max(source.Ranges?.Count ?? 0, 1),
                ["cond"] = Math.Max(source.Conditions?.Count ?? 0, 1),
                ["store"] = Math.Max(source.Conditions?.Count(w => w.ConditionKind == GaugeConditionKind.Хранение) ?? 0, 1),
                ["oper"] = Math.Max(source.Conditions?.Count(w => w.ConditionKind == GaugeConditionKind.Эксплуатация) ?? 0, 1),
                ["check"] = Math.Max(source.Checks?.Count ?? 0, 1),
            };
            var catalogue = new List<(string Tag, string Section, string Description)>();
            // Catalogue order is kept, and each N tag's copies stay together in ascending row
            // order.
            foreach (var s in Catalogue)
            {
                var group = GroupOf(s.Tag);
                if (group == null)
                {
                    catalogue.Add(s);
                    continue;
                }
                // Only the first occurrence of groupN_ is meant to be replaced. rangeN_no with 2
                // ranges becomes range1_no and range2_no.
                for (var i = 1; i <= groupSizes[group]; i++)
                {
                    catalogue.Add((
                        s.Tag.Replace(group + "N_", $"{group}{i}_"),
                        s.Section,
                        s.Description));
                }
            }
            var tags = catalogue.Select(s => s.Tag).ToList();
            // The expanded tags are numbered 1..n with no gaps, and n is never below the row
            // count, so Build's numbering and shortage checks pass. A group with no rows yields
            // null values for its single numbered row.
            var values = new Dictionary<string, string>(Build(source, tags), StringComparer.Ordinal);
            // The catalogue always contains ranges_, conds_, stores_, opers_ and checks_ tags, so
            // every growing table is built here.
            foreach (var rowSet in BuildRowSets(source, tags))
            {
                if (rowSet.Count == 0) continue;
                // Only the first row of each table serves as the sample value. With no data, that
                // row holds empty strings.
                foreach (var c in rowSet[0]) values[c.Key] = c.Value;
            }
            // A tag without a value, or with the text "#DELETE#", is exported with a null Value.
            // InTemplate stays null when no template tag list was given, and otherwise tells
            // whether the template uses the expanded tag.
            return catalogue
                .Select(s => new TagsWorkbook.Row
                {
                    Tag = s.Tag,
                    Section = s.Section,
                    Description = s.Description,
                    Value = values.TryGetValue(s.Tag, out var text) && text != "#DELETE#" ? text : null,
                    InTemplate = templateTags == null ? null : (bool?)templateTags.Contains(s.Tag)
                })
                .ToList();
        }

        /// <summary>
        /// Maps an unexpanded catalogue tag to its numbered group, or returns null for a fixed tag.
        /// Its results must match the keys of groupSizes in Rows, or the indexer there throws.
        /// </summary>
        private static string GroupOf(string tag)
        {
            if (tag.StartsWith("rangeN_", StringComparison.Ordinal)) return "range";
            if (tag.StartsWith("condN_", StringComparison.Ordinal)) return "cond";
            if (tag.StartsWith("storeN_", StringComparison.Ordinal)) return "store";
            if (tag.StartsWith("operN_", StringComparison.Ordinal)) return "oper";
            if (tag.StartsWith("checkN_", StringComparison.Ordinal)) return "check";
            return null;
        }

        /// <summary>Каталог меток: имя, раздел и описание. Метки с N разворачиваются по числу строк карточки.</summary>
        private static readonly (string Tag, string Section, string Description)[] Catalogue =
        {
            ("l_name", "Лаборатория", "Наименование лаборатории"),
            ("l_address", "Лаборатория", "Адрес лаборатории"),
            ("printed_on", "Лаборатория", "Дата, на которую печатается карточка"),

            ("g_name", "Экземпляр", "Наименование прибора"),
            ("g_tag", "Экземпляр", "Обозначение в макете"),
            ("g_inv", "Экземпляр", "Инвентарный номер"),
            ("g_factory", "Экземпляр", "Заводской номер"),
            ("g_produced_year", "Экземпляр", "Год выпуска"),
            ("g_received", "Экземпляр", "Дата поступления"),
            ("g_commissioned", "Экземпляр", "Дата ввода в эксплуатацию"),
            ("g_software", "Экземпляр", "Версия программного обеспечения"),
            ("g_completeness", "Экземпляр", "Комплектность"),
            ("g_install", "Экземпляр", "Место установки или хранения"),
            ("g_state", "Экземпляр", "Состояние на дату: в эксплуатации, на ремонте и прочее"),
            ("g_state_since", "Экземпляр", "С какой даты состояние действует"),
            ("g_active", "Экземпляр", "Допущен к применению: да или нет"),

            ("t_name", "Классификатор оборудования", "Наименование типа, марка"),
            ("t_kind", "Классификатор оборудования", "Вид оборудования"),
            ("t_kind_code", "Классификатор оборудования", "Код вида: СИ, ИО или ВО"),
            ("t_control", "Классификатор оборудования", "Вид метрологического контроля"),
            ("t_grsi", "Классификатор оборудования", "Номер в Госреестре"),
            ("t_interval", "Классификатор оборудования", "Межповерочный интервал, месяцев"),
            ("t_manufacturer", "Классификатор оборудования", "Изготовитель"),
            ("t_country", "Классификатор оборудования", "Страна изготовителя"),
            ("t_software", "Классификатор оборудования", "Наименование программного обеспечения"),
            ("t_accuracy", "Классификатор оборудования", "Класс точности"),
            ("t_product_characteristics", "Классификатор оборудования", "Определяемые характеристики продукции"),
            ("t_tested_groups", "Классификатор оборудования", "Группы испытуемых объектов"),
            ("t_technical", "Классификатор оборудования", "Основные технические характеристики"),
            ("t_purpose", "Классификатор оборудования", "Назначение"),
            ("t_check_method", "Классификатор оборудования", "Методика поверки"),
            ("t_note", "Классификатор оборудования", "Примечание"),

            ("o_owner", "Владение", "Владелец"),
            ("o_kind", "Владение", "Вид владения"),
            ("o_contract", "Владение", "Документ-основание с реквизитами"),
            ("o_since", "Владение", "Дата начала владения"),
            ("o_temporary", "Владение", "Владение срочное: да или нет"),
            ("o_return", "Владение", "Плановая дата возврата"),

            // Поверка, действующая на дату печати.
            ("check_document", "Действующая поверка", "Номер и реквизиты свидетельства"),
            ("check_start", "Действующая поверка", "Дата поверки"),
            ("check_expired", "Действующая поверка", "Срок действия"),
            ("check_checker", "Действующая поверка", "Кто проводил"),
            ("check_arshin", "Действующая поверка", "Ссылка на запись во ФГИС «Аршин»"),

            ("rangeN_no", "Диапазоны измерений", "Номер строки по порядку"),
            ("rangeN_param", "Диапазоны измерений", "Измеряемая величина"),
            ("rangeN_value", "Диапазоны измерений", "Диапазон"),
            ("rangeN_unit", "Диапазоны измерений", "Единица измерения"),
            ("rangeN_error", "Диапазоны измерений", "Предел погрешности"),

            ("condN_no", "Условия применения", "Номер строки по порядку"),
            ("condN_kind", "Условия применения", "Вид условия"),
            ("condN_param", "Условия применения", "Параметр"),
            ("condN_value", "Условия применения", "Допустимые значения"),
            ("condN_unit", "Условия применения", "Единица измерения"),

            ("storeN_no", "Условия хранения", "Номер строки по порядку"),
            ("storeN_param", "Условия хранения", "Параметр"),
            ("storeN_value", "Условия хранения", "Допустимые значения"),
            ("storeN_unit", "Условия хранения", "Единица измерения"),

            ("operN_no", "Условия эксплуатации", "Номер строки по порядку"),
            ("operN_param", "Условия эксплуатации", "Параметр"),
            ("operN_value", "Условия эксплуатации", "Допустимые значения"),
            ("operN_unit", "Условия эксплуатации", "Единица измерения"),

            ("ranges_no", "Диапазоны измерений, растущая таблица", "Номер строки по порядку"),
            ("ranges_param", "Диапазоны измерений, растущая таблица", "Измеряемая величина"),
            ("ranges_value", "Диапазоны измерений, растущая таблица", "Диапазон"),
            ("ranges_unit", "Диапазоны измерений, растущая таблица", "Единица измерения"),
            ("ranges_error", "Диапазоны измерений, растущая таблица", "Предел погрешности"),
            ("ranges_grsi", "Диапазоны измерений, растущая таблица", "Номер в Госреестре, печатается в первой строке"),
            ("ranges_interval", "Диапазоны измерений, растущая таблица", "Межповерочный интервал, печатается в первой строке"),

            ("conds_no", "Условия, растущая таблица", "Номер строки по порядку"),
            ("conds_kind", "Условия, растущая таблица", "Хранение или эксплуатация"),
            ("conds_param", "Условия, растущая таблица", "Параметр"),
            ("conds_value", "Условия, растущая таблица", "Допустимые значения"),
            ("conds_unit", "Условия, растущая таблица", "Единица измерения"),

            ("stores_no", "Условия, растущая таблица", "Номер строки по порядку"),
            ("stores_param", "Условия, растущая таблица", "Параметр хранения"),
            ("stores_value", "Условия, растущая таблица", "Допустимые значения при хранении"),
            ("stores_unit", "Условия, растущая таблица", "Единица измерения"),

            ("opers_no", "Условия, растущая таблица", "Номер строки по порядку"),
            ("opers_param", "Условия, растущая таблица", "Параметр эксплуатации"),
            ("opers_value", "Условия, растущая таблица", "Допустимые значения при эксплуатации"),
            ("opers_unit", "Условия, растущая таблица", "Единица измерения"),

            ("checks_no", "История поверок, растущая таблица", "Номер строки по порядку"),
            ("checks_document", "История поверок, растущая таблица", "Номер и реквизиты свидетельства"),
            ("checks_start", "История поверок, растущая таблица", "Дата поверки"),
            ("checks_expired", "История поверок, растущая таблица", "Срок действия"),
            ("checks_checker", "История поверок, растущая таблица", "Кто проводил"),
            ("checks_suitable", "История поверок, растущая таблица", "Признан годным: да или нет"),
            ("checks_revoked", "История поверок, растущая таблица", "Запись отозвана фондом: да или нет"),
            ("checks_arshin", "История поверок, растущая таблица", "Ссылка на запись в фонде"),

            ("checkN_no", "История поверок", "Номер строки по порядку"),
            ("checkN_document", "История поверок", "Номер и реквизиты свидетельства"),
            ("checkN_start", "История поверок", "Дата поверки"),
            ("checkN_expired", "История поверок", "Срок действия"),
            ("checkN_checker", "История поверок", "Кто проводил"),
            ("checkN_suitable", "История поверок", "Признан годным: да или нет"),
            ("checkN_revoked", "История поверок", "Запись отозвана фондом: да или нет"),
            ("checkN_arshin", "История поверок", "Ссылка на запись во ФГИС «Аршин»"),
        };

        /// <summary>
        /// Each field delegate calls put once per field with a suffix and its text. The same
        /// delegate supplies numbered tags (range1_param), growing-table tags (ranges_param) and
        /// blank rows, so adding a put here adds that column in every form.
        /// </summary>
        private static readonly Action<GaugeRangeModel, Action<string, string>> RangeFields = (row, put) =>
        {
            put("param", row.ParameterName);
            put("value", row.RangeText);
            put("unit", row.MeasureUnit);
            put("error", row.ErrorLimit);
        };

        /// <summary>
        /// Includes the condition kind because the mixed conds and condN tables hold both kinds.
        /// SideFields leaves it out because each side already holds a single kind.
        /// </summary>
        private static readonly Action<GaugeConditionModel, Action<string, string>> ConditionFields = (row, put) =>
        {
            // Вид условия выгружается словом, которое печатается в карточке.
            put("kind", Display(row.ConditionKind));
            put("param", row.ParameterName);
            put("value", row.AllowedText);
            put("unit", row.MeasureUnit);
        };

        private static readonly Action<GaugeConditionModel, Action<string, string>> SideFields = (row, put) =>
        {
            put("param", row.ParameterName);
            put("value", row.AllowedText);
            put("unit", row.MeasureUnit);
        };

        /// <summary>
        /// Dates use the card format, flags print as да or нет, and the registry id is turned into
        /// a link by ArshinLink.ToUrl.
        /// </summary>
        private static readonly Action<GaugesCheckModel, Action<string, string>> CheckFields = (row, put) =>
        {
            put("document", row.Document);
            put("start", Date(row.Start));
            put("expired", Date(row.Expired));
            put("checker", row.Checker);
            put("suitable", YesNo(row.IsSuitable));
            put("revoked", YesNo(row.IsRevoked));
            put("arshin", ArshinLink.ToUrl(row.ArshinId));
        };

        /// <summary>
        /// Все значения меток карточки. Нумерованные метки заполняются по строкам, объявленным в бланке;
        /// нарушенная нумерация или нехватка строк в бланке проваливают печать.
        /// </summary>
        public static Dictionary<string, string> Build(Source source, IReadOnlyCollection<string> declaredTags)
        {
            // Unlike BuildRowSets, a null tag list is rejected here rather than treated as empty.
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(declaredTags);
            if (source.Gauge == null) throw new ArgumentException("Не передана карточка прибора", nameof(source));

            var g = source.Gauge;
            // A missing type is replaced by a default instance, so every t_ tag falls back to that
            // instance's property values instead of throwing.
            var t = source.Type ?? new GaugeTypeModel();
            var values = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["l_name"] = source.LaboratoryName,
                ["l_address"] = g.LaboratoryAddressName,
                ["printed_on"] = Date(source.PrintedOn),

                ["g_name"] = g.GaugeName,
                ["g_tag"] = g.Tag,
                ["g_inv"] = g.InvNo,
                ["g_factory"] = g.FactoryNo,
                ["g_produced_year"] = g.ProducedYear?.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["g_received"] = Date(source.ReceivedOn),
                ["g_commissioned"] = Date(source.CommissionedOn),
                ["g_software"] = g.SoftwareVersion,
                ["g_completeness"] = g.Completeness,
                ["g_install"] = source.State?.InstallLocation,
                ["g_state"] = source.State?.StateKindName,
                ["g_state_since"] = source.State == null ? null : Date(source.State.Period),
                ["g_active"] = source.State == null ? null : YesNo(source.State.IsOperational),

                ["t_name"] = t.Name,
                ["t_kind"] = Display(t.GaugeType),
                ["t_kind_code"] = t.GaugeType?.ToString(),
                ["t_control"] = Display(t.ControlType),
                ["t_grsi"] = t.GrsiNo,
                ["t_interval"] = IntervalText(t),
                ["t_manufacturer"] = t.Manufacturer,
                ["t_country"] = t.ManufacturerCountry,
                ["t_software"] = t.SoftwareName,
                ["t_accuracy"] = t.AccuracyClass,
                ["t_product_characteristics"] = t.ProductCharacteristics,
                ["t_tested_groups"] = t.TestedObjectGroups,
                ["t_technical"] = t.TechnicalCharacteristics,
                ["t_purpose"] = t.Purpose,
                ["t_check_method"] = t.CheckMethod,
                ["t_note"] = t.Note,

                ["o_owner"] = source.Owner?.OwnerName,
                ["o_kind"] = source.Owner?.OwnershipTypeName,
                ["o_contract"] = source.Owner?.ContractName,
                ["o_since"] = source.Owner == null ? null : Date(source.Owner.Period),
                ["o_temporary"] = source.Owner == null ? null : YesNo(source.Owner.IsTemporary),
                ["o_return"] = Date(source.Owner?.ReturnDate),
            };

            // The check in force is the first in list order that is suitable, not revoked, and
            // whose start and expiry dates, compared by date only, enclose the print date at both
            // ends. A check expiring on the print date still counts.
            var check = source.Checks?.FirstOrDefault(f => f.IsSuitable && !f.IsRevoked
                && f.Start.Date <= source.PrintedOn.Date && source.PrintedOn.Date <= f.Expired.Date);
            values["check_document"] = check?.Document;
            values["check_start"] = check == null ? null : Date(check.Start);
            values["check_expired"] = check == null ? null : Date(check.Expired);
            values["check_checker"] = check?.Checker;
            // The id is passed through even when no check was found, so the value here is whatever
            // ToUrl returns for a null id.
            values["check_arshin"] = ArshinLink.ToUrl(check?.ArshinId);

            // Each group is filled only for the row numbers the template declares, and any
            // numbering or shortage error throws from Fill.
            Fill(values, declaredTags, "range", source.Ranges, "диапазонов измерений", RangeFields);
            Fill(values, declaredTags, "cond", source.Conditions, "условий применения", ConditionFields);
            // Storage and operation conditions are filtered here, in list order, for the numbered
            // store and oper tags, the same way Rows counts them.
            var stores = source.Conditions?.Where(w => w.ConditionKind == GaugeConditionKind.Хранение).ToList()
                         ?? new List<GaugeConditionModel>();
            var opers = source.Conditions?.Where(w => w.ConditionKind == GaugeConditionKind.Эксплуатация).ToList()
                        ?? new List<GaugeConditionModel>();
            Fill(values, declaredTags, "store", stores, "условий хранения", SideFields);
            Fill(values, declaredTags, "oper", opers, "условий эксплуатации", SideFields);
            Fill(values, declaredTags, "check", source.Checks, "поверок", CheckFields);

            return values;
        }

        /// <summary>
        /// Fills numbered tags for one prefix. It collects the row numbers the template uses,
        /// requires them to run 1..n without gaps, requires the card not to have more rows than n,
        /// then fills rows from the list and nulls out declared tags of unused rows.
        /// </summary>
        private static void Fill<T>(
            Dictionary<string, string> values,
            IReadOnlyCollection<string> declaredTags,
            string prefix,
            IReadOnlyList<T> rows,
            string what,
            Action<T, Action<string, string>> put)
        {
            // Duplicate numbers from different fields of one row collapse, so range1_param and
            // range1_unit count as a single row 1. A digit run too long for int makes int.Parse
            // throw OverflowException.
            var numbers = declaredTags
                .Select(s => NumberedRe.Match(s))
                .Where(w => w.Success && w.Groups[1].Value == prefix)
                .Select(s => int.Parse(s.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture))
                .Distinct()
                .OrderBy(o => o)
                .ToList();
            var have = rows?.Count ?? 0;
            // When the template has no numbered tags for this prefix, the card's rows are ignored
            // and nothing is checked.
            if (numbers.Count == 0) return;

            // Declared rows 1, 2 and 4 give [1, 2, 4] against the expected [1, 2, 3], which throws
            // a DocxTemplateException listing the numbers found.
            var expected = Enumerable.Range(1, numbers.Count).ToList();
            if (!numbers.SequenceEqual(expected))
            {
                throw new DocxTemplateException(
                    $"В бланке нарушена нумерация строк для {what}: {string.Join(", ", numbers)}. " +
                    "Номера должны идти подряд начиная с единицы, без пропусков.");
            }
            var count = numbers.Count;
            // A card with 5 ranges and a template with 3 range rows throws rather than dropping
            // two rows. Fewer card rows than template rows is allowed.
            if (have > count)
            {
                throw new DocxTemplateException(
                    $"В бланке {count} строк для {what}, а в карточке их {have}. " +
                    "Допишите строки в шаблон, иначе часть данных не напечатается.");
            }
            // The no tag is written after the fields, so a field delegate emitting "no" cannot
            // override the row number.
            for (var i = 1; i <= count; i++)
            {
                if (i <= have)
                {
                    var row = rows[i - 1];
                    put(row, (field, value) => values[$"{prefix}{i}_{field}"] = value);
                    values[$"{prefix}{i}_no"] = i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    continue;
                }
                // Rows the card does not fill get null only for the tags the template actually
                // declares for that row number.
                foreach (var tag in declaredTags.Where(w => w.StartsWith($"{prefix}{i}_", StringComparison.Ordinal)))
                    values[tag] = null;
            }
        }

        /// <summary>
        /// A type with a 12-month interval gives "12 мес.". A missing type or interval gives null.
        /// </summary>
        private static string IntervalText(GaugeTypeModel type) =>
            type?.CheckIntervalMonths == null
                ? null
                : type.CheckIntervalMonths.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " мес.";

        /// <summary>
        /// Null input gives null, so an absent date leaves its tag without a value.
        /// </summary>
        private static string Date(DateTime? value) => value?.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);

        private static string YesNo(bool value) => value ? "да" : "нет";

        /// <summary>
        /// Uses the Name of the DisplayAttribute on the enum member when present, otherwise the
        /// member name. A value that matches no single member, so that GetField finds nothing, also
        /// falls back to ToString.
        /// </summary>
        private static string Display<T>(T value) where T : struct, Enum =>
            typeof(T).GetField(value.ToString())?.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?.Name
            ?? value.ToString();

        /// <summary>
        /// The nullable overload returns null for a missing enum value instead of any text.
        /// </summary>
        private static string Display<T>(T? value) where T : struct, Enum =>
            value == null ? null : Display(value.Value);
    }
}
